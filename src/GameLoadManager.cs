/*
 * Keeps one persistent manager across scenes and caps the frame rate at 60. It turns app pause and
 * resume into analytics calls and passes scene changes to the serialized scene loader.
 */
using UnityEngine;
using Lunar.Scene;
using UnityEngine.SocialPlatforms;

public class GameLoadManager : MonoBehaviour
{
    public static GameLoadManager Instance;

	[SerializeField]
	private BaseSceneLoadManager sceneLoadManager;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // A copy from a reloaded scene removes itself at once, so Instance keeps the first
            // object.
            DestroyImmediate(gameObject);
        }
    }

    void Start()
    {
        Application.targetFrameRate = 60;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            AnalyticsUtils.LogPause();
        }
        else
        {
            AnalyticsUtils.LogOpen();
        }
    }

    public void ChangeScene(string sceneName, bool gcCollect = false, float durationFadeIn = 0.25f, float durationFadeOut = 0.25f, string jsonData = null)
	{
		sceneLoadManager.ChangeScene(sceneName, gcCollect, durationFadeIn, durationFadeOut, jsonData);
	}
}
