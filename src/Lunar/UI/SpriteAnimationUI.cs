/*
 * Sprite animation frames are shown on a UI Image instead of a sprite renderer.
 */
using UnityEngine;
using Lunar.Render2D;
using UnityEngine.UI;

namespace Lunar.UI
{
    public class SpriteAnimationUI : BaseSpriteAnimation
    {
        [SerializeField] private Image image;

        /// <summary>
        /// Called with each frame's sprite; it only swaps the Image's sprite.
        /// </summary>
        protected override void UpdateRenderer(Sprite pSprite)
        {
            image.sprite = pSprite;
        }
    }
}
