using System;
using System.Collections;
using System.Collections.Generic;
using Lunar.Ads;
using UnityEngine;

/// <summary>
/// The game's one door to ads: interstitials from the first provider that has one, the rewarded
/// video, the native panel, and one banner shown at start.
/// </summary>
public class AdsController : MonoBehaviour
{
    public static AdsController Instance;

    [SerializeField] private List<BaseVideoAds> interstitialAds = new List<BaseVideoAds>();
    [SerializeField] private List<BaseRewardedVideo> rewardedVideoAds = new List<BaseRewardedVideo>();
    [SerializeField] private List<BaseBannerAds> bannerAds = new List<BaseBannerAds>();
    [SerializeField] private FacebookNativeAds nativeAds;

    void Awake()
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

    void Start()
    {
        StartCoroutine(DoShowFirstBanner());
    }

    /// <summary>
    /// Polls once a second, so banners still loading at start get their chance, until a banner is
    /// allowed and ready; shows the first such in list order, then stops.
    /// </summary>
    private IEnumerator DoShowFirstBanner()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            foreach (var banner in bannerAds)
            {
                if (banner.AllowShowAds() && banner.CanShowAds())
                {
                    banner.ShowBanner();
                    AnalyticsUtils.LogEvent(AnalyticsUtils.Event.ShowBannerOk);
                    yield break;
                }
            }
        }
    }

    public void LoadInterstitialAds()
    {
        foreach (var ads in interstitialAds)
        {
            ads.LoadAds();
        }
    }

    public void ShowInterstitialAds()
    {
        foreach (var ads in interstitialAds)
        {
            if (ads.IsAdsAvaiable())
            {
                ads.ShowAds();
                AnalyticsUtils.LogEvent(AnalyticsUtils.Event.ShowInterOk);
                return;
            }
        }
        AnalyticsUtils.LogEvent(AnalyticsUtils.Event.ShowInterFail);
    }

    public void LoadRewardedVideoAds()
    {
        foreach (var ads in rewardedVideoAds)
        {
            ads.LoadAds();
        }
    }

    public bool IsRewardedVideoAvailable()
    {
        return FindRewardedVideo() != null;
    }

    /// <summary>
    /// The callback gets true when the video was watched to the end; with no video ready it gets
    /// false at once.
    /// </summary>
    public void PlayRewardedVideoAds(Action<bool> callback)
    {
        var ads = FindRewardedVideo();
        if (ads != null)
        {
            ads.ShowAds(callback);
        }
        else if (callback != null)
        {
            callback(false);
        }
    }

    private BaseRewardedVideo FindRewardedVideo()
    {
        foreach (var ads in rewardedVideoAds)
        {
            if (ads.IsAdsAvaiable())
            {
                return ads;
            }
        }
        return null;
    }

    public void LoadNativeAds()
    {
        nativeAds.LoadAd();
    }

    public void ShowNativeAds()
    {
        nativeAds.ShowAds(0);
    }

    public void HideNativeAds()
    {
        nativeAds.HideAds(0);
    }
}
