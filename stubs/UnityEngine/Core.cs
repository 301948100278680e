// Stand-in for the Unity engine: objects, game objects, components, behaviours and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool mDestroyed;
        private string mName = "";

        public virtual string name { get { return mName; } set { mName = value; } }

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.mDestroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && mDestroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => Serializer.Instantiate(original);
        public static void Destroy(Object obj) { if (!IsNull(obj)) EngineHost.sPendingDestroy.Add(obj); }
        public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = GameObjectOf(obj);
            if (IsNull(go)) return;
            go = go.transform.root.gameObject;
            if (go.mPersistent || go.mAsset) return;
            EngineHost.sSceneRoots.Remove(go);
            EngineHost.sPersistentRoots.Add(go);
            go.mPersistent = true;
        }
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject root in EngineHost.RootObjects)
            {
                foreach (T c in root.GetComponentsInChildren<T>(false)) return c;
            }
            return null;
        }
        internal static GameObject GameObjectOf(Object o) => o is GameObject g ? g : o is Component c ? c.gameObject : null;
    }

    public sealed class GameObject : Object
    {
        internal Transform mTransform;
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true, mPersistent, mAsset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string pName)
        {
            Init(pName);
            EngineHost.sSceneRoots.Add(this);
        }
        internal GameObject(string pName, bool pDetached) { Init(pName); }
        private void Init(string pName)
        {
            name = pName;
            mTransform = new Transform();
            mTransform.mGameObject = this;
            mComponents.Add(mTransform);
        }

        public GameObject gameObject => this;
        public Transform transform => mTransform;
        public bool activeSelf => mActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = mTransform; t != null; t = t.mParent)
                {
                    if (!t.mGameObject.mActiveSelf) return false;
                }
                return !mDestroyed;
            }
        }

        /// <summary>
        /// Deactivating stops coroutines but sends no OnDisable. Activating sends Awake only to
        /// behaviours not yet awoken, and sends no OnEnable. Unity sends both messages.
        /// </summary>
        public void SetActive(bool value)
        {
            if (mActiveSelf == value || mDestroyed) return;
            mActiveSelf = value;
            if (value) EngineHost.AwakeTree(this);
            else EngineHost.StopInactiveCoroutines();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                {
                    if (req != null && req != type && GetComponent(req) == null) AddComponent(req);
                }
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(mTransform is RectTransform)) mTransform.ConvertToRect();
                return mTransform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.mGameObject = this;
            mComponents.Add(c);
            Serializer.FillNulls(c, 0);
            if (c is MonoBehaviour mb && activeInHierarchy) EngineHost.AwakeBehaviour(mb);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
            {
                if (!c.mDestroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in mComponents)
            {
                if (!c.mDestroyed && c is T t) list.Add(t);
            }
            return list.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(mTransform, includeInactive, list);
            return list.ToArray();
        }
        private static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            GameObject go = t.mGameObject;
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.mComponents)
            {
                if (!c.mDestroyed && c is T x) list.Add(x);
            }
            foreach (Transform child in t.mChildren.ToArray()) Collect(child, includeInactive, list);
        }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;
        public GameObject gameObject => mGameObject;
        public Transform transform => mGameObject.mTransform;
        public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }
        public T GetComponent<T>() => mGameObject.GetComponent<T>();
        public Component GetComponent(Type type) => mGameObject.GetComponent(type);
        public T[] GetComponents<T>() => mGameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => mGameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => mGameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;
        /// <summary>
        /// Setting this only changes the flag. Unity also sends OnEnable or OnDisable, which this
        /// stub never does.
        /// </summary>
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isActiveAndEnabled => m_Enabled && !mDestroyed && mGameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken, mStarted;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            EngineHost.sCoroutines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.mDone = true; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour mOwner;
        private readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        internal bool mDone;
        private int mResumeFrame;
        private double mWakeTime;
        private Coroutine mWaitFor;

        internal Coroutine(MonoBehaviour pOwner, IEnumerator pRoutine)
        {
            mOwner = pOwner;
            mStack.Push(pRoutine);
        }

        internal bool Ready => (mWaitFor == null || mWaitFor.mDone) && EngineHost.sFrame >= mResumeFrame && EngineHost.sTime + 1e-7 >= mWakeTime;

        internal void Step()
        {
            while (!mDone)
            {
                IEnumerator top = mStack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    mDone = true;
                    EngineHost.ReportException(e);
                    return;
                }
                if (mDone) return;
                if (!moved)
                {
                    mStack.Pop();
                    if (mStack.Count == 0) mDone = true;
                    continue;
                }
                object y = top.Current;
                mWaitFor = null;
                mWakeTime = 0;
                mResumeFrame = EngineHost.sFrame + 1;
                if (y is IEnumerator nested)
                {
                    mStack.Push(nested);
                    continue;
                }
                // Seconds count on the host clock, which gains a fixed 1/60 s per frame. Unity's
                // WaitForSeconds counts scaled game time over frames of varying length.
                if (y is WaitForSeconds w) mWakeTime = EngineHost.sTime + w.mSeconds;
                else if (y is Coroutine c) mWaitFor = c;
                // Any other yielded value resumes after exactly one frame. Unity keeps waiting on
                // an AsyncOperation or a CustomYieldInstruction until it finishes.
                return;
            }
        }
    }
}
