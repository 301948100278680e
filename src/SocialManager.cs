/*
 * Persistent singleton that requests authentication with the platform social service, sets up the
 * Facebook SDK, and exposes share, rate and open-app actions. Platform calls go through
 * socialPlatform, which returns the socialAndroid field.
 */
using UnityEngine;
using Facebook.Unity;

public class SocialManager : MonoBehaviour
{
    public static SocialManager Instance = null;

    [SerializeField]
    private SocialAndroid socialAndroid;
    [SerializeField]
    private SocialiOS socialiOS;
    
	private SocialBasePlatform socialPlatform
	{
		get { return socialAndroid; }
	}

    /// <summary>
    /// Static, so it persists across scene reloads and duplicate instances; it is set as soon as
    /// the request is made, whatever the result, so authentication is requested at most once per
    /// run.
    /// </summary>
    private static bool authenticated;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    void Start()
    {
        Auth();

        InitFacebook();
    }

    void Auth()
    {
        if (!authenticated)
        {
            socialPlatform.Authenticate();

            authenticated = true;
        }
    }

    public virtual void AddFirstAuthResultListener(System.Action<bool> pListener)
    {
        // Listeners are stored on the platform object, so they hear the result of that platform's
        // authentication.
        socialPlatform.AddFirstAuthResultListener(pListener);
    }

    public virtual void RemoveFirstAuthResultListener(System.Action<bool> pListener)
    {
        socialPlatform.RemoveFirstAuthResultListener(pListener);
    }
    
    #region Share

    public void ShareGame()
    {
        AnalyticsUtils.LogEvent(AnalyticsUtils.Event.Share);
        
        // System.Uri throws on an empty or relative string, so this needs the platform's AppUrl to
        // be an absolute URL.
        FB.ShareLink(new System.Uri(socialPlatform.AppUrl()), string.Empty, string.Empty, null, null);
    }

    #endregion

    #region Leaderboard

    public void PostScore(int pScore)
    {
    }
    
    #endregion

    #region Rate

    public void RateApp()
    {
        AnalyticsUtils.LogEvent(AnalyticsUtils.Event.Rate);
        socialPlatform.RateApp();
    }

    public void OpenApp(string appId)
    {
        socialPlatform.OpenApp(appId);
    }

    public void LikeUs()
    {
        Application.OpenURL("http://www.facebook.com/EXAMPLE_PAGE_ID/");
    }
    #endregion

    #region Facebook

    private void InitFacebook()
    {
        // After FB.Init, ActivateApp is called from InitCallback once FB.IsInitialized has been
        // checked again.
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity, null);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
    }
    #endregion
}
