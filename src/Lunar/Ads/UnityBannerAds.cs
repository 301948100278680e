/*
 * Initializes Unity Ads in Start when the platform supports it, then reports readiness from the
 * banner placement and shows that placement on request. The adState field and the base HideBanner
 * come from BaseBannerAds. ShowBanner sets Showing without calling CanShowAds, so a caller that
 * needs readiness must check CanShowAds first.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace Lunar.Ads
{
    /// <summary>
    /// Banner shown through the Unity Ads banner API once its placement is ready.
    /// </summary>
    public class UnityBannerAds : BaseBannerAds
    {
        [SerializeField] private string androidGameId;
        [SerializeField] private string iOSGameId;
        [SerializeField] private string AdPlacementID = "banner";
        [SerializeField] private bool testMode = true;

        /// <summary>
        /// Returns the Android game id on every platform.
        /// </summary>
        private string gameId { get => androidGameId; }

        void Start()
        {
            if (Advertisement.isSupported)
            {
                Advertisement.Initialize(gameId, testMode);
            }
        }
        
        public override bool CanShowAds()
        {
            return Advertisement.IsReady(AdPlacementID);
        }

        public override void HideBanner()
        {
            // Defers entirely to BaseBannerAds.
            base.HideBanner();
        }

        public override void ShowBanner()
        {
            Advertisement.Banner.Show(AdPlacementID);
            adState = AdState.Showing;
        }
    }
}
