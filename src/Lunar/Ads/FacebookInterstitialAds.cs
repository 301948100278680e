/*
 * Audience Network interstitial that keeps its own load state alongside the inherited playing
 * state. LoadAds creates and registers an ad only when nothing is playing and loadState is None.
 * The load callbacks set Loaded or return to None. ShowAds needs Loaded, then resets loadState to
 * None and marks Playing. The close callback sets Idle, disposes the ad and reports true to
 * listeners, so each show needs a new LoadAds first.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using AudienceNetwork;

namespace Lunar.Ads
{
    public class FacebookInterstitialAds : BaseVideoAds
    {
        /// <summary>
        /// None means no ad is held or loading; Loading and Loaded track the SDK request.
        /// </summary>
        public enum InterstitialState
        {
            None,
            Loading,
            Loaded,
        }

        [SerializeField] string androidUnitId;
        [SerializeField] string iOSUnitId;


        InterstitialAd interstitialAd;

        /// <summary>
        /// Gates LoadAds and ShowAds separately from the inherited playing state.
        /// </summary>
        InterstitialState loadState;

        private string adUnitId { get => androidUnitId; }

        public override void LoadAds()
        {
            if (IsAdsPlaying)
            {
                return;
            }

            // Prevents a second request while one is in flight or a loaded ad is waiting.
            if (loadState != InterstitialState.None)
            {
                return;
            }

            // Create the interstitial unit.
            interstitialAd = new InterstitialAd(adUnitId);

            // NOTE: You must pass the instance of the `GameObject` to `Register`, otherwise the ad will be destroyed.
            interstitialAd.Register(gameObject);

            // Set delegates to get notified on changes or when the user interacts with the ad.
            interstitialAd.InterstitialAdDidLoad = (() =>
            {
                Debug.LogError("FAN: Interstitial ad loaded.");
                loadState = InterstitialState.Loaded;
            });

            interstitialAd.InterstitialAdDidFailWithError = ((error) =>
            {
                Debug.LogError("FAN: ad failed to load with error: " + error);
                // Returning to None lets the next LoadAds try again with a new ad object.
                loadState = InterstitialState.None;
                interstitialAd.Dispose();
            });

            interstitialAd.InterstitialAdWillLogImpression = (() =>
            {
                Debug.LogError("FAN: ad logged impression.");
            });

            interstitialAd.InterstitialAdDidClick = (() =>
            {
                Debug.LogError("FAN: ad clicked.");
            });

            // Each ad object is freshly created, so it carries one close handler.
            interstitialAd.InterstitialAdDidClose += OnAdsClosed;

            // Initiate the request to load the ad.
            interstitialAd.LoadAd();

            loadState = InterstitialState.Loading;
        }

        public override void ShowAds()
        {
            if (loadState == InterstitialState.Loaded)
            {
                interstitialAd.Show();
                // Cleared on show so LoadAds can prepare the next ad once the IsAdsPlaying gate
                // opens at close.
                loadState = InterstitialState.None;
                state = AdState.Playing;
            }
        }

        public override bool IsAdsAvaiable()
        {
            return loadState == InterstitialState.Loaded;
        }


        /// <summary>
        /// Reached through the close delegate set in LoadAds.
        /// </summary>
        void OnAdsClosed()
        {
            Debug.LogError("FAN: ad closed");
            state = AdState.Idle;
            // Dispose the interstitial ad after it's shown.
            if (interstitialAd != null)
                interstitialAd.Dispose();
            if (OnFinishVideoListener != null)
            {
                OnFinishVideoListener(true);
            }
        }
    }
}
