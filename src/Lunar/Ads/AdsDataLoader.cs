/*
 * Keeps one persistent instance that loads ad caps and tuning values from a JSON text asset. It
 * also counts interstitials, rewarded videos and banner clicks in memory, so callers can check
 * each count against its cap before showing another. The counts start at zero each run, and
 * nothing in this class resets or saves them. Callers must report each ad through the On methods,
 * or the caps never take effect.
 */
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

        private AdsSettings mSettings;
        private int mInterUnityCount;
        private int mRewardedUnityCount;
        private int mBannerFacebookClickCount;

        [Serializable]
        public class AdsSettings
        {
            public int maxInterUnity;
            public int maxRewardedUnity;
            public int maxClickBannerFacebook;
            public float Banner_FbRefreshPeriod;
            public float random_bonus_rate;
        }

        void Awake()
        {
            // The first instance wins and survives scene loads. A later copy, such as one in a
            // reloaded scene, destroys itself so the counts are never split across two objects.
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

        public void ReloadMasterData()
        {
            // Replaces every setting at once. A field missing from the JSON comes back as 0, which
            // makes the matching IsAllow check false from the start.
            mSettings = JsonUtility.FromJson<AdsSettings>(adsDataAsset.text);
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
