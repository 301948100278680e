/*
 * Shows interstitials through a GoogleAdmobController and reports each close to the listeners
 * inherited from BaseVideoAds. Start subscribes to the controller's close event. ShowAds marks the
 * state Playing only when the controller says it showed an ad. The close handler sets the state
 * back to Idle and then notifies listeners with true.
 */
using Lunar.Admob;
using UnityEngine;
using UnityEngine.Advertisements;

namespace Lunar.Ads
{
    public class AdmobInterstitialAds : BaseVideoAds
    {
        [SerializeField] GoogleAdmobController googleAdmob;

        void Start()
        {
            // OnAdsClosed is the only place that resets state to Idle, so this subscription is
            // what lets LoadAds run again after a show.
            googleAdmob.AddInterstitialCloseListener(OnAdsClosed);
        }

        void OnAdsClosed()
        {
            // Reset before the callback, so a listener that calls LoadAds sees the ad as no longer
            // playing.
            state = AdState.Idle;
            if (OnFinishVideoListener != null)
            {
                OnFinishVideoListener(true);
            }
        }

        public override void LoadAds()
        {
            // No load request is made while an interstitial is on screen.
            if (!IsAdsPlaying)
            {
                googleAdmob.LoadInterstitial();
            }
        }

        public override void ShowAds()
        {
            // When ShowInterstitial returns false the state stays Idle and no finish callback
            // follows.
            if (googleAdmob.ShowInterstitial())
            {
                state = AdState.Playing;
            }
        }

        public override bool IsAdsAvaiable()
        {
            return googleAdmob.CanShowInterstitial();
        }
    }
}
