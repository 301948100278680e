using UnityEngine;

namespace Lunar.Scene
{
    /// <summary>
    /// Covers the screen during a scene change: FadeIn hides the scene, FadeOut shows it again.
    /// </summary>
    public class BaseFadeLoad : MonoBehaviour
    {
        public virtual void FadeIn(float duration)
        {
        }

        public virtual void FadeOut(float duration)
        {
        }
    }
}
