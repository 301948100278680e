/*
 * Android platform built on Unity's Social API. It allows one authentication request at a time,
 * opens the leaderboard only when signed in, and builds Google Play store links from an app
 * identifier.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialAndroid : SocialBasePlatform
{
    public bool Authenticating { get { return mAuthenticating; } }

    public bool Authenticated { get { return Social.Active.localUser.authenticated; } }

    public const bool PlayGamesDebugLogsEnabled = true;
    
    private bool mAuthenticating = false;

    private int mHighestPostedScore = 0;

    private void Start()
    {

    }
    
    public override void Authenticate()
    {
        if (Authenticated || mAuthenticating)
        {
            Debug.LogWarning("Ignoring repeated call to Authenticate().");
            return;
        }

        // Set before the request so that calls made while it is pending are ignored; cleared in
        // the callback before listeners run.
        mAuthenticating = true;
        Social.localUser.Authenticate(success =>
        {
            mAuthenticating = false;
            FirstAuthFinish(success);
        });
    }

    #region Leaderboard

    public override void ShowLeaderboardUI()
    {
        if (Authenticated)
        {
            Social.ShowLeaderboardUI();
        }
    }

    public override void PostScore(int pScore)
    {
        // Only a signed-in user with a score above the highest recorded one updates
        // mHighestPostedScore; any other case just logs the values.
        if (Authenticated && pScore > mHighestPostedScore)
        {
            mHighestPostedScore = pScore;
        }
        else
        {
            Debug.LogError("Priribex: Not reporting score, auth = " + Authenticated + " " + pScore + " <= " + mHighestPostedScore);
        }
    }

    #endregion

    #region Rate
    
    public override void RateApp()
    {
        // The listing is chosen by this app's own identifier, while OpenApp takes another app's
        // id.
        Application.OpenURL("http://play.google.com/store/apps/details?id=" + Application.identifier);
    }

    public override void OpenApp(string appId)
    {
        Application.OpenURL("http://play.google.com/store/apps/details?id=" + appId);
    }

	public override string AppUrl()
	{
		return "http://play.google.com/store/apps/details?id=" + Application.identifier;
	}

    #endregion  
}
