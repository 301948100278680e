// Stand-in for the Unity engine: the driver that runs scenes, frames, life-cycle messages and input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        internal static readonly List<GameObject> sSceneRoots = new List<GameObject>();
        internal static readonly List<GameObject> sPersistentRoots = new List<GameObject>();
        internal static readonly List<GameObject> sAssets = new List<GameObject>();
        internal static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        internal static readonly List<Object> sPendingDestroy = new List<Object>();
        internal static readonly Dictionary<string, Action> sBuilders = new Dictionary<string, Action>();
        internal static readonly HashSet<KeyCode> sKeysPending = new HashSet<KeyCode>(), sKeysDown = new HashSet<KeyCode>();
        internal static int sFrame, sBuilding;
        internal static double sTime;
        internal static string sActiveScene = "";
        private static string sPrefsPath;

        public static event Action FrameTick;
        public static event Action OnReset;
        public static int ExceptionCount { get; private set; }
        public static List<string> Printed { get; } = new List<string>();

        public static void RegisterScene(string sceneName, Action builder) { sBuilders[sceneName] = builder; }

        public static string PlayerPrefsPath
        {
            get { return sPrefsPath; }
            set { sPrefsPath = value; PlayerPrefs.Load(value); }
        }

        public static void Print(string line)
        {
            Console.WriteLine(line);
            Printed.Add(line);
        }

        public static void ReportException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            ExceptionCount++;
            Print(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        public static List<GameObject> RootObjects
        {
            get
            {
                var list = new List<GameObject>(sSceneRoots.Count + sPersistentRoots.Count);
                foreach (GameObject g in sSceneRoots) if (!g.mDestroyed) list.Add(g);
                foreach (GameObject g in sPersistentRoots) if (!g.mDestroyed) list.Add(g);
                return list;
            }
        }

        public static T MakePrefab<T>(T original) where T : Object
        {
            GameObject go = Object.GameObjectOf(original).transform.root.gameObject;
            sSceneRoots.Remove(go);
            sPersistentRoots.Remove(go);
            go.mPersistent = false;
            go.mAsset = true;
            if (!sAssets.Contains(go)) sAssets.Add(go);
            return original;
        }

        public static void Frame()
        {
            FlushDestroy();
            sFrame++;
            // Time gains a fixed 1/60 s per frame, however long the frame takes. Unity's frame
            // length varies.
            sTime += 1.0 / 60.0;
            sKeysDown.Clear();
            sKeysDown.UnionWith(sKeysPending);
            sKeysPending.Clear();
            List<MonoBehaviour> behaviours = LiveBehaviours();
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.mStarted || !b.mAwoken || !b.isActiveAndEnabled) continue;
                b.mStarted = true;
                object r = Call(b, Messages.Of(b).Start, null);
                if (r is IEnumerator routine && b.isActiveAndEnabled) b.StartCoroutine(routine);
            }
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.mStarted && b.isActiveAndEnabled) Call(b, Messages.Of(b).Update, null);
            }
            StopInactiveCoroutines();
            foreach (Coroutine c in sCoroutines.ToArray())
            {
                if (!c.mDone && c.Ready) c.Step();
            }
            sCoroutines.RemoveAll(c => c.mDone);
            foreach (Delegate d in FrameTick?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    ((Action)d)();
                }
                catch (Exception e)
                {
                    ReportException(e);
                }
            }
            FlushDestroy();
            sKeysDown.Clear();
        }

        public static void Advance(float seconds)
        {
            int n = (int)Math.Ceiling(seconds * 60.0 - 1e-6);
            for (int i = 0; i < n; i++) Frame();
        }

        public static void PressKey(KeyCode key) { sKeysPending.Add(key); }

        public static void Pause() => SendPause(true);
        public static void Resume() => SendPause(false);
        private static void SendPause(bool paused)
        {
            foreach (MonoBehaviour b in LiveBehaviours())
            {
                if (b.mAwoken && !b.mDestroyed) Call(b, Messages.Of(b).Pause, paused ? sTrue : sFalse);
            }
        }
        private static readonly object[] sTrue = { true }, sFalse = { false };

        public static void Reset()
        {
            foreach (GameObject g in RootObjects) DestroyNow(g);
            foreach (GameObject g in sAssets) DestroyNow(g);
            sSceneRoots.Clear();
            sPersistentRoots.Clear();
            sAssets.Clear();
            sCoroutines.Clear();
            sPendingDestroy.Clear();
            sKeysPending.Clear();
            sKeysDown.Clear();
            sPointers.Clear();
            sFrame = 0;
            sTime = 0;
            sBuilding = 0;
            sActiveScene = "";
            Input.sMousePosition = Vector3.zero;
            EventSystem.current = null;
            Social.sUser = new SocialPlatforms.LocalUser();
            Printed.Clear();
            ExceptionCount = 0;
            OnReset?.Invoke();
        }

        /// <summary>
        /// The new scene is built and awoken inside this call. Unity's own scene load completes
        /// only in the following frame.
        /// </summary>
        internal static void LoadScene(string sceneName)
        {
            if (!sBuilders.TryGetValue(sceneName, out Action builder))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            foreach (GameObject g in sSceneRoots.ToArray()) DestroyNow(g);
            sSceneRoots.Clear();
            sActiveScene = sceneName;
            sBuilding++;
            try
            {
                builder();
            }
            catch (Exception e)
            {
                ReportException(e);
            }
            finally
            {
                sBuilding--;
            }
            foreach (GameObject root in RootObjects) AwakeTree(root);
        }

        // Behaviours of the active objects of the loaded scenes, in hierarchy order.
        private static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject root in RootObjects) CollectLive(root.mTransform, list);
            return list;
        }

        private static void CollectLive(Transform t, List<MonoBehaviour> list)
        {
            GameObject go = t.mGameObject;
            if (!go.mActiveSelf || go.mDestroyed) return;
            foreach (Component c in go.mComponents)
            {
                if (c is MonoBehaviour b) list.Add(b);
            }
            foreach (Transform child in t.mChildren) CollectLive(child, list);
        }

        private static bool IsAsset(GameObject go) => go.mTransform.root.mGameObject.mAsset;

        // Awake (then OnApplicationPause(false)) for every behaviour of the tree first active in the hierarchy.
        internal static void AwakeTree(GameObject go)
        {
            if (sBuilding > 0 || go.mDestroyed || !go.activeInHierarchy || IsAsset(go)) return;
            foreach (Component c in go.mComponents.ToArray())
            {
                if (go.mDestroyed || !go.activeInHierarchy) return;
                if (c is MonoBehaviour b && !b.mAwoken && !b.mDestroyed) AwakeBehaviour(b);
            }
            foreach (Transform child in go.mTransform.mChildren.ToArray()) AwakeTree(child.mGameObject);
        }

        internal static void AwakeBehaviour(MonoBehaviour b)
        {
            if (sBuilding > 0 || b.mAwoken || IsAsset(b.mGameObject)) return;
            b.mAwoken = true;
            Messages m = Messages.Of(b);
            Call(b, m.Awake, null);
            if (!b.mDestroyed) Call(b, m.Pause, sFalse);
        }

        internal static void StopInactiveCoroutines()
        {
            foreach (Coroutine c in sCoroutines)
            {
                if (Object.IsNull(c.mOwner) || !c.mOwner.gameObject.activeInHierarchy) c.mDone = true;
            }
        }

        private static object Call(MonoBehaviour b, MethodInfo m, object[] args)
        {
            if (m == null || b.mDestroyed) return null;
            try
            {
                return m.Invoke(b, args);
            }
            catch (Exception e)
            {
                ReportException(e);
                return null;
            }
        }

        internal static void FlushDestroy()
        {
            while (sPendingDestroy.Count > 0)
            {
                Object o = sPendingDestroy[0];
                sPendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                Transform t = go.mTransform;
                t.Siblings().Remove(t.mParent != null ? (object)t : go);
                t.mParent = null;
                DestroyTree(go);
                StopInactiveCoroutines();
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                c.mGameObject.mComponents.Remove(c);
                DestroyComponent(c);
            }
            else obj.mDestroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.mTransform.mChildren.ToArray()) DestroyTree(child.mGameObject);
            foreach (Component c in go.mComponents.ToArray()) DestroyComponent(c);
            go.mDestroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.mDestroyed) return;
            if (c is MonoBehaviour b)
            {
                foreach (Coroutine co in sCoroutines)
                {
                    if (ReferenceEquals(co.mOwner, b)) co.mDone = true;
                }
                if (b.mAwoken) Call(b, Messages.Of(b).OnDestroy, null);
            }
            c.mDestroyed = true;
        }

        /// <summary>
        /// Only Awake, Start, Update, OnDestroy and OnApplicationPause are looked up. A behaviour's
        /// OnEnable, OnDisable, FixedUpdate, LateUpdate and other Unity messages therefore never
        /// run here.
        /// </summary>
        private sealed class Messages
        {
            private static readonly Dictionary<Type, Messages> sCache = new Dictionary<Type, Messages>();
            internal MethodInfo Awake, Start, Update, OnDestroy, Pause;

            internal static Messages Of(MonoBehaviour b)
            {
                Type type = b.GetType();
                if (sCache.TryGetValue(type, out Messages m)) return m;
                m = new Messages
                {
                    Awake = Find(type, "Awake", Type.EmptyTypes),
                    Start = Find(type, "Start", Type.EmptyTypes),
                    Update = Find(type, "Update", Type.EmptyTypes),
                    OnDestroy = Find(type, "OnDestroy", Type.EmptyTypes),
                    Pause = Find(type, "OnApplicationPause", new[] { typeof(bool) }),
                };
                return sCache[type] = m;
            }

            private static MethodInfo Find(Type type, string name, Type[] args)
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
                    if (m != null) return m;
                }
                return null;
            }
        }
    }
}
