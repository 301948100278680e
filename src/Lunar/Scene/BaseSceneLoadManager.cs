/*
 * Runs a scene change as a coroutine: it covers the screen, waits out the fade-in, loads the
 * scene, passes the string data to the first BaseSceneController found, optionally forces a
 * garbage collection, and then uncovers the screen.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Lunar.Scene
{
    /// <summary>
    /// Changes scene behind the fade and hands the data to the new scene's controller.
    /// </summary>
    public class BaseSceneLoadManager : MonoBehaviour
    {
        [SerializeField]
        private BaseFadeLoad fadeLoad;

        public void ChangeScene(string sceneName, bool gcCollect, float durationFadeIn, float durationFadeOut, string data)
        {
            StartCoroutine(DoChangeScene(sceneName, gcCollect, durationFadeIn, durationFadeOut, data));
        }

        private IEnumerator DoChangeScene(string sceneName, bool gcCollect, float durationFadeIn, float durationFadeOut, string data)
        {
            fadeLoad.FadeIn(durationFadeIn);
            yield return new WaitForSeconds(durationFadeIn);
            SceneManager.LoadScene(sceneName);
            // Only one controller receives the data, and with none found the data is dropped.
            var controller = FindObjectOfType<BaseSceneController>();
            if (controller != null)
            {
                controller.SetupData(data);
            }
            if (gcCollect)
            {
                System.GC.Collect();
            }
            fadeLoad.FadeOut(durationFadeOut);
        }
    }
}
