/*
 * Base class for platform social services. Its virtual methods do nothing by default and AppUrl
 * returns an empty string. It holds the listeners that FirstAuthFinish notifies when
 * authentication ends.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialBasePlatform : MonoBehaviour
{
    protected Action<bool> OnFirstAuthResultListener;
    
    
    public virtual void AddFirstAuthResultListener(Action<bool> pListener)
    {
        // Removing first makes adding idempotent: adding the same handler twice still gives one
        // call.
        OnFirstAuthResultListener -= pListener;
        OnFirstAuthResultListener += pListener;
    }

    public virtual void RemoveFirstAuthResultListener(Action<bool> pListener)
    {
        OnFirstAuthResultListener -= pListener;
    }
    
    #region Authencation

    public virtual void Authenticate(){}

    #endregion

    #region Leaderboard

    public virtual void ShowLeaderboardUI(){}

    public virtual void PostScore(int pScore){}

    #endregion

    #region Rate
    
    public virtual void RateApp(){}

	public virtual string AppUrl() { return string.Empty; }

    public virtual void OpenApp(string appId){}

    #endregion
    
    protected void FirstAuthFinish(bool successful)
    {
        // The delegate is null when no listener is registered.
        if (OnFirstAuthResultListener != null)
        {
            OnFirstAuthResultListener(successful);
        }
    }
}
