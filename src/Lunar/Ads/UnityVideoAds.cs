/*
 * Plays a Unity Ads video placement as an interstitial. ShowAds sets Playing, shows the placement
 * with HandleShowResult as its result callback and notifies AdsDataLoader. The result handler
 * logs, tells the inherited listeners whether the video finished and restores Idle. IsAdsAvaiable
 * needs a ready placement and the loader's interstitial permission.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace Lunar.Ads
{
    public class UnityVideoAds : BaseVideoAds
    {
        [SerializeField] private string androidGameId;
        [SerializeField] private string iOSGameId;
        [SerializeField] private string AdPlacementID = "video";
        [SerializeField] private bool testMode = true;
        [SerializeField] private bool editorAvailable = true;

        private string gameId { get => androidGameId;
        }

        void Start()
        {
            if (Advertisement.isSupported)
            {
                Advertisement.Initialize(gameId, testMode);
            }
        }

        public override void ShowAds()
        {
            ShowOptions so = new ShowOptions();
            // The handler is passed directly, since this class has no per-call callback.
            so.resultCallback = HandleShowResult;
            // Set before Show; Playing remains until HandleShowResult runs, even at once.
            state = AdState.Playing;
            Advertisement.Show(AdPlacementID, so);
            // Counted on every show request, whatever the result; needs AdsDataLoader.Instance to
            // exist.
            AdsDataLoader.Instance.OnPlayInterUnity();
        }


        void HandleShowResult(ShowResult result)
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
                // True only for Finished; Skipped and Failed give false.
                OnFinishVideoListener(result == ShowResult.Finished);
            }

            state = AdState.Idle;
        }

        public override bool IsAdsAvaiable()
        {
            // Short-circuits, so the loader flag is read only when the placement is ready.
            return Advertisement.IsReady(AdPlacementID) && IsAllowInterLoad;
        }


        private bool IsAllowInterLoad
        {
            get
            {
                return AdsDataLoader.Instance.IsAllowInterUnity;
            }
        }
    }
}
