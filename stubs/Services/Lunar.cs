// Stand-in for the game's doors to the Admob ad service and the Playfab sign-in service.
using System;
using UnityEngine;

namespace Lunar.Admob
{
    public class GoogleAdmobController : MonoBehaviour
    {
        private Action mInterstitialCloseListener;
        private bool mLoading, mLoaded;

        public void AddInterstitialCloseListener(Action pListener)
        {
            mInterstitialCloseListener -= pListener;
            mInterstitialCloseListener += pListener;
        }

        public void LoadInterstitial()
        {
            if (mLoading || mLoaded)
            {
                return;
            }
            mLoading = true;
            EngineHost.Print("Admob: load interstitial");
            // Loading always succeeds on a later frame. Google Mobile Ads loads over the network
            // and can fail.
            Later.Call(() =>
            {
                mLoading = false;
                mLoaded = true;
            }, this);
        }

        public bool CanShowInterstitial()
        {
            return mLoaded;
        }

        public bool ShowInterstitial()
        {
            if (!mLoaded)
            {
                return false;
            }
            mLoaded = false;
            EngineHost.Print("Admob: show interstitial");
            Later.Call(() => mInterstitialCloseListener?.Invoke(), this);
            return true;
        }
    }
}

namespace Lunar.Playfab
{
    public class PlayfabLogin : MonoBehaviour
    {
        public static PlayfabLogin Instance { get; private set; }

        public bool isLoggedIn { get; private set; }

        private void Awake()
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

        private void Start()
        {
            // Sign-in succeeds at once with no request to PlayFab, whose login calls answer
            // asynchronously.
            isLoggedIn = true;
            EngineHost.Print("Playfab: signed in");
        }

        private void OnDestroy()
        {
            if (ReferenceEquals(Instance, this))
            {
                Instance = null;
            }
        }
    }
}
