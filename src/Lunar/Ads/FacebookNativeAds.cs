/*
 * Loads an Audience Network native ad, copies its content into UI text fields, and fades a
 * CanvasGroup in or out to show or hide it. adsState moves from ReadyToLoad to Loading, then to
 * Loaded or Fail through SDK callbacks. ShowAds needs Loaded; it fades in, then sets OnShow and
 * registers the media view, button and icon for interaction. HideAds fades out and requests the
 * next ad at once. Both fades share one tween field, so starting either one kills the running fade
 * first.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using AudienceNetwork;

namespace Lunar.Ads
{
    [RequireComponent(typeof(CanvasRenderer))]
    [RequireComponent(typeof(RectTransform))]
    public class FacebookNativeAds : MonoBehaviour
    {
        /// <summary>
        /// Only Loaded makes IsAdsAvailable true, so ShowAds returns early in every other state.
        /// </summary>
        public enum AdsState
        {
            ReadyToLoad,
            Loading,
            Loaded,
            Fail,
            Hiding,
            Showing,
            OnShow,
        }

        /// <summary>
        /// Invoked by the SDK click callback through OnClick; remove-then-add in
        /// AddOnClickListenner keeps one copy of each listener.
        /// </summary>
        private Action OnClickListener;

        [Header("Setup Ads")]
        [SerializeField] private string placementIdAndroid;
        [SerializeField] private string placementIdios;

        [Header("State")]
        public AdsState adsState;

        [Header("Setup Ads UI component")]
        [SerializeField] private CanvasGroup root;

        [Header("Text:")]
        [SerializeField] private Text advertiserName;
        [SerializeField] private Text socialContext;
        [SerializeField] private Text body;
        [SerializeField] private Text sponsored;
        [Header("Images:")]
        [SerializeField] private GameObject mediaView;
        [SerializeField] private GameObject iconImage;
        [Header("Buttons:")]
        [SerializeField] private Button callToActionButton;
        [Header("Ad Choices:")]
        [SerializeField] private AdChoices adChoices;

        NativeAd nativeAd;

        /// <summary>
        /// Current fade; StopFadeTween kills it so that a show and a hide never animate alpha at
        /// the same time.
        /// </summary>
        private Tween fadeTween;

        void Awake()
        {
            Log("Native ad ready to load.");
            adsState = AdsState.ReadyToLoad;
        }

        private void AddOnClickListenner(Action pListener)
        {
            OnClickListener -= pListener;
            OnClickListener += pListener;
        }

        void OnDestroy()
        {
            // Releases the ad, if one was created, when the GameObject is destroyed.
            if (nativeAd)
            {
                nativeAd.Dispose();
            }

            Debug.Log("NativeAdTest was destroyed!");
        }

        public void LoadAd()
        {
            // An ad already Loaded is kept, so repeated calls don't discard content that hasn't
            // been shown.
            if (IsAdsAvailable)
            {
                return;
            }

            // Any earlier ad, whether loading, failed or shown, is disposed before its replacement
            // is created.
            if (nativeAd != null)
            {
                nativeAd.Dispose();
            }

            nativeAd = new NativeAd(placementId);

            // NOTE: You must pass the instance of the `GameObject` to `Register`, otherwise the ad will be destroyed.
            nativeAd.RegisterGameObject(gameObject);

            // Set delegates to get notified on changes or when the user interacts with the ad.
            nativeAd.NativeAdDidLoad = (() =>
            {
                Log("Native ad loaded.");

                adsState = AdsState.Loaded;

                // The fields are filled as soon as loading finishes, even while root is hidden;
                // ShowAds only fades them in.
                adChoices.SetAd(nativeAd);

                advertiserName.text = nativeAd.AdvertiserName;
                socialContext.text = nativeAd.SocialContext;
                body.text = nativeAd.Body;
                sponsored.text = nativeAd.SponsoredTranslation;
                // The includeInactive flag finds the button's Text even on an inactive child.
                callToActionButton.GetComponentInChildren<Text>(true).text = nativeAd.CallToAction;
            });

            nativeAd.NativeAdDidDownloadMedia = (() =>
            {
                Log("Native ad media downloaded");
            });

            nativeAd.NativeAdDidFailWithError = ((error) =>
            {
                Log("Native ad failed to load with error: " + error);
                // LoadAd only checks for Loaded, so calling it again after Fail retries with a new
                // ad.
                adsState = AdsState.Fail;
            });

            nativeAd.NativeAdWillLogImpression = (() =>
            {
                Log("Native ad logged impression.");
            });

            nativeAd.NativeAdDidClick = (() =>
            {
                Log("Native ad clicked.");
                OnClick();
            });

            nativeAd.LoadAd();
            Log("Native ad loading...");

            adsState = AdsState.Loading;
        }

        private void DoLoad()
        {

        }

        void Log(string s)
        {
            Debug.LogError(s);
        }

        public void ShowAds(float delay, bool isForce = false)
        {
            if (!IsAdsAvailable)
            {
                return;
            }

            StopFadeTween();
            // IsAdsAvailable turns false here, so a second ShowAds during the fade returns early.
            adsState = AdsState.Showing;
            root.gameObject.SetActive(true);

            // Tweens from the current alpha to 1 over 0.15 s, so a show that interrupts a hide
            // starts from the partial alpha; for example, 0.4 rises to 1.
            fadeTween = DOTween.To(() => root.alpha, UpdateFade, 1, 0.15f);

            if (delay > 0)
            {
                fadeTween.SetDelay(delay);
            }

            fadeTween.SetEase(Ease.InQuad);
            fadeTween.OnComplete(() =>
            {
                // Interaction is registered only when the fade completes, so a show cut short by
                // HideAds never registers the views.
                adsState = AdsState.OnShow;

                nativeAd.RegisterGameObjectsForInteraction(mediaView.transform as RectTransform,
                    callToActionButton.transform as RectTransform,
                     iconImage.transform as RectTransform);
            });
        }

        /// <summary>
        /// Runs in any state. It first resets to ReadyToLoad so that LoadAd's Loaded guard passes;
        /// a new ad is then requested as the fade-out begins, even if the current one was never
        /// shown.
        /// </summary>
        public void HideAds(float delay, bool isForce = false)
        {
            StopFadeTween();
            adsState = AdsState.ReadyToLoad;
            LoadAd();

            // Fade-out over 0.25 s; root is deactivated only on completion, so a ShowAds that
            // kills this tween leaves root active.
            fadeTween = DOTween.To(() => root.alpha, UpdateFade, 0, 0.25f);
            if (delay > 0)
            {
                fadeTween.SetDelay(delay);
            }

            fadeTween.SetEase(Ease.OutQuad);
            fadeTween.OnComplete(() =>
            {
                root.gameObject.SetActive(false);
            });
        }

        private void UpdateFade(float alpha)
        {
            root.alpha = alpha;
        }

        private void StopFadeTween()
        {
            if (fadeTween != null)
            {
                fadeTween.Kill();
            }
        }

        private void OnClick()
        {
            if (OnClickListener != null)
            {
                OnClickListener();
            }
        }

        public bool IsAdsAvailable => adsState == AdsState.Loaded;
        private bool IsOnShow => adsState == AdsState.OnShow;

        private string placementId { get => placementIdAndroid; }
    }
}
