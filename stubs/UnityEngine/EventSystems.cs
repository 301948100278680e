// Stand-in for the Unity engine: the event system (pointer events, raycasts against UI graphics).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored in this stub, whereas Unity's BaseEventData keeps
        /// it and reaches it through its currentInputModule and selectedObject members.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        internal bool dragging, eligibleForClick;
        internal GameObject pointerEnter, pointerPress, pointerDrag;
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public Vector2 screenPosition { get; set; }
        public override string ToString() => "RaycastResult " + (gameObject == null ? "null" : gameObject.name);
    }

    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        private void Awake() { current = this; }
        private void OnDestroy() { if (ReferenceEquals(current, this)) current = null; }

        /// <summary>
        /// Unity fills this list from every active raycaster and sorts the hits by sorting layer,
        /// order and depth; this stub uses no raycasters and takes the hierarchy walk in
        /// EngineHost.Raycast, where a later object counts as on top.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            EngineHost.Raycast(null, eventData.position, raycastResults);
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.EventSystems;

    public static partial class EngineHost
    {
        private static readonly Dictionary<int, PointerEventData> sPointers = new Dictionary<int, PointerEventData>();

        // Graphics under the point, topmost first: depth-first order over the roots, later draws on top.
        internal static void Raycast(Transform under, Vector2 screenPos, List<RaycastResult> results)
        {
            var hits = new List<RaycastResult>();
            Vector3 world = new Vector3(screenPos.x - Screen.width * 0.5f, screenPos.y - Screen.height * 0.5f, 0);
            if (under != null) RaycastTree(under, world, screenPos, hits);
            else foreach (GameObject root in RootObjects) RaycastTree(root.mTransform, world, screenPos, hits);
            hits.Reverse();
            results.AddRange(hits);
        }

        private static void RaycastTree(Transform t, Vector3 world, Vector2 screenPos, List<RaycastResult> hits)
        {
            GameObject go = t.mGameObject;
            if (!go.mActiveSelf || go.mDestroyed) return;
            foreach (Component c in go.mComponents)
            {
                if (c is Graphic g && g.raycastTarget && g.enabled && t is RectTransform rt && rt.rect.Contains(rt.InverseTransformPoint(world)))
                {
                    hits.Add(new RaycastResult { gameObject = go, screenPosition = screenPos });
                    break;
                }
            }
            foreach (Transform child in t.mChildren) RaycastTree(child, world, screenPos, hits);
        }

        private static GameObject TopHit(Vector2 pos)
        {
            var hits = new List<RaycastResult>();
            Raycast(null, pos, hits);
            return hits.Count > 0 ? hits[0].gameObject : null;
        }

        private static GameObject HandlerOf<T>(GameObject go) where T : class
        {
            for (Transform t = go == null ? null : go.mTransform; t != null; t = t.mParent)
            {
                foreach (Component c in t.mGameObject.mComponents)
                {
                    if (c is T && !c.mDestroyed && (!(c is Behaviour b) || b.enabled)) return t.mGameObject;
                }
            }
            return null;
        }

        private static void Send<T>(GameObject go, PointerEventData data, Action<T, PointerEventData> call) where T : class
        {
            if (go == null) return;
            foreach (Component c in go.mComponents.ToArray())
            {
                if (!(c is T h) || c.mDestroyed || (c is Behaviour b && !b.enabled) || go.mDestroyed) continue;
                try
                {
                    call(h, data);
                }
                catch (Exception e)
                {
                    ReportException(e);
                }
            }
        }

        // Exit to the old target and its parents below the common ancestor.
        private static void ExitAndEnter(PointerEventData data, GameObject target)
        {
            GameObject old = data.pointerEnter;
            if (old == target) return;
            Transform common = null;
            for (Transform t = old == null ? null : old.mTransform; t != null && common == null; t = t.mParent)
            {
                if (target != null && target.mTransform.IsChildOf(t)) common = t;
            }
            for (Transform t = old == null ? null : old.mTransform; t != null && t != common; t = t.mParent)
            {
                Send<IPointerExitHandler>(t.mGameObject, data, (h, d) => h.OnPointerExit(d));
            }
            // Only exit events are sent when the target changes, while Unity's input modules also
            // send OnPointerEnter to the new target and its parents up to the common ancestor; no
            // enter handler interface exists in this stub.
            data.pointerEnter = target;
        }

        public static void PointerDown(int pointerId, Vector2 screenPos)
        {
            Input.sMousePosition = screenPos;
            var data = new PointerEventData(EventSystem.current) { pointerId = pointerId, position = screenPos, pressPosition = screenPos, eligibleForClick = true };
            sPointers[pointerId] = data;
            if (EventSystem.current == null) return;
            GameObject top = TopHit(screenPos);
            ExitAndEnter(data, top);
            GameObject press = HandlerOf<IPointerDownHandler>(top);
            if (press != null) Send<IPointerDownHandler>(press, data, (h, d) => h.OnPointerDown(d));
            else press = HandlerOf<IPointerClickHandler>(top);
            data.pointerPress = press;
            data.pointerDrag = HandlerOf<IDragHandler>(top);
            FlushDestroy();
        }

        public static void PointerMove(int pointerId, Vector2 screenPos)
        {
            Input.sMousePosition = screenPos;
            if (!sPointers.TryGetValue(pointerId, out PointerEventData data) || EventSystem.current == null) return;
            data.delta = screenPos - data.position;
            data.position = screenPos;
            ExitAndEnter(data, TopHit(screenPos));
            // Dragging begins on the first move after a press, however short, whereas Unity's
            // input modules wait until the pointer has moved past the event system's pixel drag
            // threshold.
            if (data.pointerDrag != null && !data.dragging)
            {
                Send<IBeginDragHandler>(data.pointerDrag, data, (h, d) => h.OnBeginDrag(d));
                data.dragging = true;
            }
            if (data.dragging)
            {
                if (data.pointerPress != data.pointerDrag)
                {
                    Send<IPointerUpHandler>(data.pointerPress, data, (h, d) => h.OnPointerUp(d));
                    data.eligibleForClick = false;
                    data.pointerPress = null;
                }
                Send<IDragHandler>(data.pointerDrag, data, (h, d) => h.OnDrag(d));
            }
            FlushDestroy();
        }

        public static void PointerUp(int pointerId, Vector2 screenPos)
        {
            Input.sMousePosition = screenPos;
            if (!sPointers.TryGetValue(pointerId, out PointerEventData data)) return;
            sPointers.Remove(pointerId);
            if (EventSystem.current == null) return;
            data.delta = screenPos - data.position;
            data.position = screenPos;
            GameObject top = TopHit(screenPos);
            Send<IPointerUpHandler>(data.pointerPress, data, (h, d) => h.OnPointerUp(d));
            if (data.pointerPress != null && data.pointerPress == HandlerOf<IPointerClickHandler>(top) && data.eligibleForClick)
            {
                Send<IPointerClickHandler>(data.pointerPress, data, (h, d) => h.OnPointerClick(d));
            }
            if (data.dragging) Send<IEndDragHandler>(data.pointerDrag, data, (h, d) => h.OnEndDrag(d));
            data.dragging = false;
            data.pointerPress = null;
            data.pointerDrag = null;
            Send<IPointerExitHandler>(HandlerOf<IPointerExitHandler>(data.pointerEnter), data, (h, d) => h.OnPointerExit(d));
            data.pointerEnter = null;
            FlushDestroy();
        }
    }
}
