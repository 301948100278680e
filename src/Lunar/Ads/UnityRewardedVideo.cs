/*
 * Plays a Unity Ads rewarded placement and reports whether it was watched to the end. ShowAds sets
 * Playing, then shows the placement. When the SDK reports a result, HandleShowResult logs it,
 * notifies the inherited listeners and returns the state to Idle, and then the per-call callback
 * runs. Both receive true only for ShowResult.Finished. IsAdsAvaiable needs a ready placement and
 * the AdsDataLoader permission flag.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace Lunar.Ads
{
    public class UnityRewardedVideo : BaseRewardedVideo
    {
        [SerializeField] private string androidGameId;
        [SerializeField] private string iOSGameId;
        [SerializeField] private string AdPlacementID = "rewardedVideo";
        [SerializeField] private bool testMode = true;
        [SerializeField] private bool editorAvailable = true;

        private string gameId { get => androidGameId; }

        void Start()
        {
            if (Advertisement.isSupported)
            {
                Advertisement.Initialize(gameId, testMode);
            }
        }

        public override void ShowAds(Action<bool> callback)
        {
            ShowOptions so = new ShowOptions();
            // Inherited listeners and the Idle reset run before the one-off callback, so the
            // callback already sees IsAdsPlaying as false.
            so.resultCallback = (result) =>
            {
                HandleShowResult(result);
                if (callback != null)
                {
                    callback.Invoke(result == ShowResult.Finished);
                }
            };

            // Set before Show, so a result reported at once still puts the state back to Idle.
            state = AdState.Playing;
            Advertisement.Show(AdPlacementID, so);
            // Reported as soon as Show is called, whatever the later result; needs
            // AdsDataLoader.Instance to exist.
            AdsDataLoader.Instance.OnWatchRewardUnity();
        }

        private void HandleShowResult(ShowResult result)
        {
            if (result == ShowResult.Finished)
            {
                Debug.Log("Video completed - Offer a reward to the player");

            }
            else if (result == ShowResult.Skipped)
            {
                Debug.LogWarning("Video was skipped - Do NOT reward the player");

            }
            else if (result == ShowResult.Failed)
            {
                Debug.LogError("Video failed to show");
            }

            if (OnFinishVideoListener != null)
            {
                // Skipped and Failed both report false.
                OnFinishVideoListener(result == ShowResult.Finished);
            }

            state = AdState.Idle;
        }

        public override bool IsAdsAvaiable()
        {
            // Both must hold: a ready placement with IsAllowRewardedUnity false gives false. The
            // flag is read only when the placement is ready, and reading it needs an AdsDataLoader
            // instance.
            return Advertisement.IsReady(AdPlacementID) && IsAllowRewardLoad;
        }

        private bool IsAllowRewardLoad
        {
            get
            {
                return AdsDataLoader.Instance.IsAllowRewardedUnity;
            }
        }
    }
}
