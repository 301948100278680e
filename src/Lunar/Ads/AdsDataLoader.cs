using System;
using UnityEngine;

namespace Lunar.Ads
{
    /// <summary>
    /// Ad settings read from a JSON file, and the ads seen in this run counted against their caps.
    /// </summary>
    public class AdsDataLoader : MonoBehaviour
    {
        public static AdsDataLoader Instance;

        [SerializeField] private TextAsset adsDataAsset;

        private AdsSettings mSettings = new AdsSettings();
        private int mInterUnityCount;
        private int mRewardedUnityCount;
        private int mBannerFacebookClickCount;

        [Serializable]
        public class AdsSettings
        {
            public int maxInterUnity = 3;
            public int maxRewardedUnity = 3;
            public int maxClickBannerFacebook = 3;
            public float Banner_FbRefreshPeriod = 45f;
            public float random_bonus_rate = 0.5f;
        }

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                ReloadMasterData();
            }
            else
            {
                DestroyImmediate(gameObject);
            }
        }

        /// <summary>
        /// Keeps the current settings when the file is missing or unreadable.
        /// </summary>
        public void ReloadMasterData()
        {
            if (adsDataAsset == null)
            {
                Debug.LogError("AdsDataLoader: no ads data");
                return;
            }
            try
            {
                var settings = JsonUtility.FromJson<AdsSettings>(adsDataAsset.text);
                if (settings != null)
                {
                    mSettings = settings;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("AdsDataLoader: bad ads data: " + ex.Message);
            }
        }

        public float Banner_FbRefreshPeriod => mSettings.Banner_FbRefreshPeriod;
        public float random_bonus_rate => mSettings.random_bonus_rate;

        public bool IsAllowInterUnity => mInterUnityCount < mSettings.maxInterUnity;
        public bool IsAllowRewardedUnity => mRewardedUnityCount < mSettings.maxRewardedUnity;
        public bool IsAllowBannerFacebook => mBannerFacebookClickCount < mSettings.maxClickBannerFacebook;

        public void OnPlayInterUnity()
        {
            mInterUnityCount++;
        }

        public void OnWatchRewardUnity()
        {
            mRewardedUnityCount++;
        }

        public void OnClickFacebookBanner()
        {
            mBannerFacebookClickCount++;
        }
    }
}
