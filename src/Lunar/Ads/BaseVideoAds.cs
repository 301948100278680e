/*
 * Base for interstitial-style providers, shaped like BaseRewardedVideo but without the callback
 * overload of ShowAds. Subclasses set state to Playing on show and back to Idle on close, and
 * IsAdsPlaying reads that state. The default IsAdsAvaiable returns false, so a provider that
 * doesn't override it is never offered.
 */
using System;
using UnityEngine;

namespace Lunar.Ads
{
    public class BaseVideoAds : MonoBehaviour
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
            // Remove-then-add keeps at most one copy of each listener; removing a delegate that
            // isn't there does nothing.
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

        public virtual bool IsAdsAvaiable()
        {
            return false;
        }

        public bool IsAdsPlaying => state == AdState.Playing;
    }
}
