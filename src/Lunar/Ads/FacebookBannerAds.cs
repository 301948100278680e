/*
 * Audience Network banner that loads a fresh AdView, shows it at the configured position once
 * loaded, and replaces it with a new one after a countdown. Start waits two frames and then calls
 * LoadAds. SDK callbacks move adState from Loading to Loaded, Failed or Clicked. ShowBanner needs
 * Loaded, sets Showing and arms the countdown; Update counts it down, and RefreshAds disposes the
 * view, reloads, waits out Loading and shows again. LoadAds only builds a view from Idle, so
 * HideBanner and the refresh are the paths that make a new load possible.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using AudienceNetwork;

namespace Lunar.Ads
{
    public class FacebookBannerAds : BaseBannerAds
    {
        [SerializeField] private string androidUnitId;
        [SerializeField] private string iOSUnitId;

        /// <summary>
        /// Replaced on each load; HideBanner and the refresh dispose it and set Idle.
        /// </summary>
        AdView adView;
        [SerializeField] private AdPosition adPosition = AdPosition.BOTTOM;

        /// <summary>
        /// Minimum and maximum seconds for the random refresh interval when no AdsDataLoader
        /// exists; (45, 75) gives a value between 45 and 75.
        /// </summary>
        [SerializeField] private Vector2 durationToRefresh = new Vector2(45, 75);        
        AdPosition currentAdViewPosition;

        /// <summary>
        /// Seconds left until Update triggers a refresh; reset on each successful ShowBanner.
        /// </summary>
        private float timeRemainRefresh = 45f;

        /// <summary>
        /// Returns the Android id on every platform.
        /// </summary>
        private string adUnitId { get => androidUnitId; }

        private void Start()
        {
            StartCoroutine(StartLoadAds());
        }

        private IEnumerator StartLoadAds()
        {
            // Two null yields put the first load two frames after Start.
            yield return null;
            yield return null;
            LoadAds();
        }

        private void CreateAndLoadAds()
        {

            // Create an ad view.
            adView = new AdView(adUnitId, AdSize.BANNER_HEIGHT_50);

            // NOTE: You must pass the instance of the `GameObject` to `Register`, otherwise the ad will be destroyed.
            adView.Register(gameObject);

            // Records BOTTOM whatever adPosition holds; ShowBanner uses adPosition itself.
            currentAdViewPosition = AdPosition.BOTTOM;

            // Set delegates to get notified on changes or when the user interacts with the ad.
            adView.AdViewDidLoad = (() =>
            {
                Debug.LogError("FAN: Ad view loaded.");
                adState = AdState.Loaded;
            });

            
            adView.AdViewDidFailWithError = ((error) =>
            {
                Debug.LogError("FAN: Ad view failed to load with error: " + error);
                // Failed is neither Idle nor Loaded, so LoadAds won't request again and ShowBanner
                // won't show until HideBanner resets the state to Idle.
                adState = AdState.Failed;
            });
            
            adView.AdViewWillLogImpression = (() =>
            {
                Debug.LogError("FAN: Ad view logged impression.");
            });
            
            adView.AdViewDidClick = (() =>
            {
                // Clicked also stops the refresh countdown, since Update only ticks while Showing.
                adState = AdState.Clicked;
                Debug.LogError("FAN: Ad view clicked.");

                if (AdsDataLoader.Instance != null)
                {
                    AdsDataLoader.Instance.OnClickFacebookBanner();
                }
            });

            // Initiate a request to load an ad.
            adView.LoadAd();
            // Loading keeps DoRefreshAds polling until a load callback replaces it.
            adState = AdState.Loading;
        }

        // Can be used to explictly load the ad.
        public override void LoadAds()
        {
            // Only Idle starts a load; calls in Loading, Loaded, Showing, Failed or Clicked do
            // nothing.
            if (adState == AdState.Idle)
            {
                CreateAndLoadAds();
            }
        }

        public override void ShowBanner()
        {
            if (CanShowAds())
            {
                adView.Show(adPosition);
                adState = AdState.Showing;
                if(AdsDataLoader.Instance != null)
                {
                    // When a loader exists, its period replaces the random range.
                    timeRemainRefresh = AdsDataLoader.Instance.Banner_FbRefreshPeriod;
                }
                else
                {
                    timeRemainRefresh = UnityEngine.Random.Range(durationToRefresh.x, durationToRefresh.y);
                }
            }
        }

        public override void HideBanner()
        {
            // Expects a view created by an earlier load.
            adView.Dispose();
            adState = AdState.Idle;
        }

        public override void RefreshAds()
        {
            StartCoroutine(DoRefreshAds());
        }

        IEnumerator DoRefreshAds()
        {
            // Only a banner that is on screen is refreshed; in any other state the coroutine ends.
            if (adState != AdState.Showing)
            {
                yield break;
            }

            adView.Dispose();
            adState = AdState.Idle;

            // One frame plus 0.1 s pass between disposing the old view and creating the new one.
            yield return null;

            yield return new WaitForSeconds(0.1f);
            LoadAds();

            // Polls every 0.1 s; Loaded leads to a show, while Failed makes the following
            // ShowBanner do nothing.
            while (adState == AdState.Loading)
            {
                yield return new WaitForSeconds(0.1f);
            }

            ShowBanner();
        }

        void Update()
        {
            if (adState == AdState.Showing)
            {
                timeRemainRefresh -= Time.deltaTime;
                // DoRefreshAds sets Idle before its first yield, so the next frame's Update does
                // not start a second refresh.
                if (timeRemainRefresh < 0)
                {
                    RefreshAds();
                }
            }
        }

        public override bool CanShowAds()
        {
            return adState == AdState.Loaded;
        }

        public override bool AllowShowAds()
        {
            if (AdsDataLoader.Instance != null)
            {
                // When a loader exists its Facebook banner flag decides; otherwise the base rule
                // applies.
                return AdsDataLoader.Instance.IsAllowBannerFacebook;
            }

            return base.AllowShowAds();
        }

        private bool IsShortDevice
        {
            get
            {
                return true;
            }
        }
    }
}
