/*
 * Base for rewarded video providers: it keeps the playing state and one chain of finish callbacks.
 * Its virtual load, show and availability methods do nothing or report false until a subclass
 * overrides them. UnityRewardedVideo passes true to listeners only when the video finished.
 */
using System;
using UnityEngine;

namespace Lunar.Ads
{
    public class BaseRewardedVideo : MonoBehaviour
    {
        public enum AdState
        {
            Idle,
            Playing
        }

        protected Action<bool> OnFinishVideoListener;

        protected AdState state;

        public virtual void AddFinishVideoListener(Action<bool> pListener)
        {
            // Removing first makes adding idempotent: registering the same delegate twice leaves
            // one entry, so it fires once per video.
            OnFinishVideoListener -= pListener;
            OnFinishVideoListener += pListener;
        }

        public virtual void RemoveFinishVideoListener(Action<bool> pListener)
        {
            OnFinishVideoListener -= pListener;
        }

        public virtual void LoadAds()
        {

        }

        public virtual void ShowAds()
        {

        }

        /// <summary>
        /// UnityRewardedVideo overrides this callback overload and leaves the parameterless ShowAds
        /// empty.
        /// </summary>
        public virtual void ShowAds(Action<bool> callback)
        {

        }

        public virtual bool IsAdsAvaiable()
        {
            return false;
        }

        public bool IsAdsPlaying => state == AdState.Playing;
    }
}
