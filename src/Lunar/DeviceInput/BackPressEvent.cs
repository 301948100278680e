/*
 * Keeps a stack of back-key handlers on one persistent object and, on each Escape press, calls
 * only the handler added most recently, so an open popup can close itself before the screens
 * beneath it react.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lunar.DeviceInput
{
    /// <summary>
    /// The back key (Escape) goes only to the swallow listener added last, such as an open popup.
    /// </summary>
    public class BackPressEvent : MonoBehaviour
    {
        public static BackPressEvent Instance;

        private List<Action> mSwallowListeners = new List<Action>();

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

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && mSwallowListeners.Count > 0)
            {
                mSwallowListeners[mSwallowListeners.Count - 1]();
            }
        }

        public void AddSwallowBackPressListener(Action pListener)
        {
            // Removing first moves an already registered handler to the top instead of adding it
            // twice, so a single removal later clears it.
            mSwallowListeners.Remove(pListener);
            mSwallowListeners.Add(pListener);
        }

        public void RemoveSwallowBackPressListener(Action pListener)
        {
            mSwallowListeners.Remove(pListener);
        }
    }
}
