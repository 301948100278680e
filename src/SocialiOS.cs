/*
 * iOS platform built on Unity's Social API that signs in lazily: posting a score or opening the
 * leaderboard before authentication starts sign-in and retries the same call on success. StartAuth
 * accepts optional success and error continuations and notifies the first-auth listeners before
 * running them. Store links are built from APP_ID or from a given app id.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialiOS : SocialBasePlatform
{
    private const string APP_ID = "YOUR_APP_STORE_ID";
    
    private bool authSuccessful;
    
    string leaderboardID = "priribex_top";
    
    void Start()
    {
    }
    
    public override void Authenticate()
    {
        // With no continuations, only the listeners hear the result.
        StartAuth(null, null);
    }

    private void StartAuth(Action onSuccess, Action onError)
    {
        Social.localUser.Authenticate(success =>
        {
            FirstAuthFinish(success);
            authSuccessful = true;
            if (success)
            {
                Debug.Log("success");
                if (onSuccess != null)
                {
                    onSuccess();
                }
                Debug.LogError("Social_iOS: username = " + Social.localUser.userName);
            }
            else
            {
                if (onError != null)
                {
                    onError();
                }
                Debug.Log("unsuccessful");
            }
        });
    }
    
    public override void PostScore(int myScore)
    {
        if (authSuccessful)
        {
            Social.ReportScore(myScore, leaderboardID, OnReportScoreCallback);
        }
        else
        {
            // The score is kept in the closure and posted when sign-in succeeds; on failure it is
            // dropped.
            StartAuth(() =>
            {
                PostScore(myScore);
            }, null);
        }
    }
    
    private void OnReportScoreCallback(bool success)
    {
        if (success)
        {
            Debug.Log("Successfully uploaded");
        }
    }
    
    public override void ShowLeaderboardUI()
    {
        if (authSuccessful)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            // Passes itself as the continuation, so the leaderboard opens after a successful
            // sign-in.
            StartAuth(ShowLeaderboardUI, null);
        }
    }

    public override void RateApp()
    {
        Application.OpenURL("itms://itunes.apple.com/app/id" + APP_ID);
    }

    public override void OpenApp(string appId)
    {
        Application.OpenURL("itms://itunes.apple.com/app/id" + appId);
    }

    public override string AppUrl()
    {
        return "itms://itunes.apple.com/app/id" + APP_ID;
    }
}
