using UnityEngine;

namespace Lunar.Ads
{
    /// <summary>
    /// Base for banner providers; subclasses move adState as the banner loads and shows.
    /// </summary>
    public class BaseBannerAds : MonoBehaviour
    {
        public enum AdState
        {
            Idle,
            Loading,
            Loaded,
            Failed,
            Showing,
            Clicked
        }

        protected AdState adState;

        public virtual void LoadAds()
        {
        }

        public virtual void ShowBanner()
        {
        }

        public virtual void HideBanner()
        {
            adState = AdState.Idle;
        }

        public virtual void RefreshAds()
        {
        }

        public virtual bool CanShowAds()
        {
            return adState == AdState.Loaded;
        }

        /// <summary>
        /// Remote permission to show this provider at all; allowed unless a subclass says otherwise.
        /// </summary>
        public virtual bool AllowShowAds()
        {
            return true;
        }
    }
}
