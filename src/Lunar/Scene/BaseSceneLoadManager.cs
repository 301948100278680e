using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Lunar.Scene
{
    /// <summary>
    /// Changes scene behind the fade and hands the data to the new scene's controller. A change
    /// asked for while another runs is ignored.
    /// </summary>
    public class BaseSceneLoadManager : MonoBehaviour
    {
        [SerializeField]
        private BaseFadeLoad fadeLoad;

        private bool mIsLoading;

        public void ChangeScene(string sceneName, bool gcCollect, float durationFadeIn, float durationFadeOut, string data)
        {
            if (mIsLoading)
            {
                return;
            }
            mIsLoading = true;
            StartCoroutine(DoChangeScene(sceneName, gcCollect, durationFadeIn, durationFadeOut, data));
        }

        private IEnumerator DoChangeScene(string sceneName, bool gcCollect, float durationFadeIn, float durationFadeOut, string data)
        {
            fadeLoad.FadeIn(durationFadeIn);
            yield return new WaitForSeconds(durationFadeIn);
            try
            {
                SceneManager.LoadScene(sceneName);
                var controller = FindObjectOfType<BaseSceneController>();
                if (controller != null)
                {
                    controller.SetupData(data);
                }
            }
            finally
            {
                // The fade always opens again, even when the new scene failed to set up.
                if (gcCollect)
                {
                    System.GC.Collect();
                }
                fadeLoad.FadeOut(durationFadeOut);
                mIsLoading = false;
            }
        }
    }
}
