// Stand-in for the Unity Ads service: videos that report their result on a later frame, and a banner.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private static bool mInitialized;

        static Advertisement()
        {
            EngineHost.OnReset += () =>
            {
                mInitialized = false;
                nextResult = ShowResult.Finished;
            };
        }

        // The result the next shown video reports (tests set it; back to Finished on EngineHost.Reset).
        public static ShowResult nextResult { get; set; } = ShowResult.Finished;

        public static bool isSupported => true;

        public static void Initialize(string pGameId, bool pTestMode)
        {
            mInitialized = true;
            EngineHost.Print("Unity Ads: initialized " + pGameId + (pTestMode ? " (test mode)" : ""));
        }

        /// <summary>
        /// Any placement counts as ready here once Initialize has run. The real service reports
        /// readiness per placement, and only after an ad has loaded.
        /// </summary>
        public static bool IsReady(string pPlacementId)
        {
            return mInitialized;
        }

        public static void Show(string pPlacementId, ShowOptions pOptions)
        {
            var result = mInitialized ? nextResult : ShowResult.Failed;
            EngineHost.Print("Unity Ads: show " + pPlacementId + " -> " + result);
            Later.Call(() =>
            {
                if (pOptions != null && pOptions.resultCallback != null)
                {
                    pOptions.resultCallback(result);
                }
            });
        }

        public static class Banner
        {
            public static void Show(string pPlacementId)
            {
                EngineHost.Print("Unity Ads: banner " + pPlacementId + (mInitialized ? " shown" : " not shown: not initialized"));
            }
        }
    }
}
