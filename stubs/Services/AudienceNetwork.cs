// Stand-in for the Audience Network ad SDK: banner, interstitial and native ads that load on a later frame.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace AudienceNetwork
{
    public enum AdSize { BANNER_HEIGHT_50 }

    public enum AdPosition { CUSTOM, TOP, BOTTOM }

    public abstract class AdBase : IDisposable
    {
        private readonly string mPlacementId;
        private GameObject mOwner;
        protected bool mLoaded, mDisposed;

        protected AdBase(string pPlacementId)
        {
            mPlacementId = pPlacementId;
        }

        protected void Print(string pWhat)
        {
            EngineHost.Print("Audience Network: " + GetType().Name + " " + mPlacementId + " " + pWhat);
        }

        // The ad lives only while the object it was registered with lives.
        protected void Own(GameObject pOwner)
        {
            mOwner = pOwner;
        }

        protected void Soon(Func<Action> pCallback)
        {
            Later.Call(() =>
            {
                var callback = pCallback();
                if (!mDisposed && callback != null)
                {
                    callback();
                }
            }, mOwner);
        }

        /// <summary>
        /// Loading always succeeds on a later frame. The real SDK can fail, for example with no
        /// fill, and then raises the DidFailWithError callback. No code here ever raises that
        /// callback or any impression callback.
        /// </summary>
        public void LoadAd()
        {
            Print("load");
            Soon(() => () =>
            {
                mLoaded = true;
                Loaded();
            });
        }

        protected abstract void Loaded();

        public void Dispose()
        {
            mDisposed = true;
            mLoaded = false;
        }
    }

    public class AdView : AdBase
    {
        public Action AdViewDidLoad, AdViewWillLogImpression, AdViewDidClick;
        public Action<string> AdViewDidFailWithError;

        public AdView(string pPlacementId, AdSize pSize) : base(pPlacementId)
        {
        }

        public void Register(GameObject pOwner)
        {
            Own(pOwner);
        }

        protected override void Loaded()
        {
            AdViewDidLoad?.Invoke();
        }

        public bool Show(AdPosition pPosition)
        {
            Print(mLoaded ? "shown at " + pPosition : "not loaded");
            return mLoaded;
        }
    }

    public class InterstitialAd : AdBase
    {
        public Action InterstitialAdDidLoad, InterstitialAdWillLogImpression, InterstitialAdDidClick, InterstitialAdDidClose;
        public Action<string> InterstitialAdDidFailWithError;

        public InterstitialAd(string pPlacementId) : base(pPlacementId)
        {
        }

        public void Register(GameObject pOwner)
        {
            Own(pOwner);
        }

        protected override void Loaded()
        {
            InterstitialAdDidLoad?.Invoke();
        }

        public bool Show()
        {
            Print(mLoaded ? "shown" : "not loaded");
            if (!mLoaded)
            {
                return false;
            }
            mLoaded = false;
            // The close callback arrives on a later frame and no ad appears. The real interstitial
            // closes only when the user dismisses it.
            Soon(() => InterstitialAdDidClose);
            return true;
        }
    }

    public class NativeAd : AdBase
    {
        public Action NativeAdDidLoad, NativeAdDidDownloadMedia, NativeAdWillLogImpression, NativeAdDidClick;
        public Action<string> NativeAdDidFailWithError;

        public string AdvertiserName { get; private set; }
        public string SocialContext { get; private set; }
        public string Body { get; private set; }
        public string SponsoredTranslation { get; private set; }
        public string CallToAction { get; private set; }

        public NativeAd(string pPlacementId) : base(pPlacementId)
        {
        }

        public static implicit operator bool(NativeAd pAd)
        {
            return (object)pAd != null && !pAd.mDisposed;
        }

        public void RegisterGameObject(GameObject pOwner)
        {
            Own(pOwner);
        }

        protected override void Loaded()
        {
            // Fixed test texts fill the ad. The real SDK supplies the advertiser's own content.
            AdvertiserName = "Test Advertiser";
            SocialContext = "Test social context";
            Body = "Test ad body";
            SponsoredTranslation = "Sponsored";
            CallToAction = "Install";
            NativeAdDidLoad?.Invoke();
        }

        // Taps on the call to action button count as ad clicks from now on.
        public void RegisterGameObjectsForInteraction(RectTransform pMediaView, RectTransform pCallToAction, RectTransform pIcon)
        {
            Print("registered for interaction");
            var button = pCallToAction != null ? pCallToAction.GetComponent<Button>() : null;
            if (button != null)
            {
                button.onClick.RemoveListener(Click);
                button.onClick.AddListener(Click);
            }
        }

        private void Click()
        {
            if (!mDisposed)
            {
                Print("clicked");
                NativeAdDidClick?.Invoke();
            }
        }
    }

    public class AdChoices : MonoBehaviour
    {
        private NativeAd mAd;

        public void SetAd(NativeAd pAd)
        {
            mAd = pAd;
        }
    }
}
