/*
 * Holds named pivot and anchor points in normalized rect coordinates, where (0,0) is bottom-left
 * and (1,1) is top-right. Each property returns a copy of a Vector2, so callers cannot change the
 * stored points.
 */
using UnityEngine;

namespace TorraRia.UI{
	public class ConstPivot{

		private static Vector2 _center = new Vector2(0.5f, 0.5f);
		public static Vector2 Center{get{return _center;}}
		private static Vector2 _top = new Vector2(0.5f, 1f);
		public static Vector2 Top{get{return _top;}}
		/// <summary>
		/// Vector2.up is (0,1), the top-left corner; BotRight below uses Vector2.right, (1,0).
		/// </summary>
		public static Vector2 TopLeft{get{return Vector2.up;}}
		public static Vector2 TopRight{get{return Vector2.one;}}
		private static Vector2 _left = new Vector2(0f, 0.5f);
		public static Vector2 Left{get{return _left;}}
		private static Vector2 _right = new Vector2(1f, 0.5f);
		public static Vector2 Right{get{return _right;}}
		private static Vector2 _bot = new Vector2(0.5f, 0f);
		public static Vector2 Bot{get{return _bot;}}
		public static Vector2 BotLeft{get{return Vector2.zero;}}
		public static Vector2 BotRight{get{return Vector2.right;}}
	}
}
