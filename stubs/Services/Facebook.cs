// Stand-in for the Facebook SDK: init, app activation and link sharing, each printed.
using System;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool pIsUnityShown);
    public delegate void FacebookDelegate<T>(T pResult);

    public interface IShareResult
    {
    }

    public static class FB
    {
        private class ShareResult : IShareResult
        {
        }

        static FB()
        {
            EngineHost.OnReset += () => IsInitialized = false;
        }

        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate pOnInit, HideUnityDelegate pOnHideUnity, string pAuthResponse)
        {
            IsInitialized = true;
            EngineHost.Print("Facebook: initialized");
            if (pOnInit != null)
            {
                pOnInit();
            }
        }

        public static void ActivateApp()
        {
            EngineHost.Print("Facebook: app activated");
        }

        /// <summary>
        /// No dialog is shown and the callback runs at once with an empty result. The real SDK
        /// calls it only after the user closes the share dialog.
        /// </summary>
        public static void ShareLink(Uri pContentUrl, string pTitle, string pDescription, Uri pPhotoUrl, FacebookDelegate<IShareResult> pCallback)
        {
            EngineHost.Print("Facebook: share " + pContentUrl);
            if (pCallback != null)
            {
                pCallback(new ShareResult());
            }
        }
    }
}
