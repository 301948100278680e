/*
 * Adds each frame's time to a running clock and calls UpdateRenderer only when the frame index
 * changes, wrapping around the sprite list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lunar.Render2D
{
    /// <summary>
    /// Loops through sprites at frameRate frames a second; subclasses show each frame.
    /// </summary>
    public class BaseSpriteAnimation : MonoBehaviour
    {
        [SerializeField] private List<Sprite> sprites = new List<Sprite>();
        [SerializeField] private float frameRate = 12f;

        private float mTime;
        private int mFrame = -1;

        void Update()
        {
            if (sprites.Count == 0 || frameRate <= 0)
            {
                return;
            }
            mTime += Time.deltaTime;
            // At 12 frames a second and 0.25 s elapsed, 0.25 * 12 = 3, so with 4 sprites the index
            // is 3; at 0.35 s it is 4 % 4 = 0. Because mFrame starts at -1, the first frame is
            // always drawn.
            int frame = (int)(mTime * frameRate) % sprites.Count;
            if (frame != mFrame)
            {
                mFrame = frame;
                UpdateRenderer(sprites[frame]);
            }
        }

        protected virtual void UpdateRenderer(Sprite pSprite)
        {
        }
    }
}
