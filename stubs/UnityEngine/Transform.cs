// Stand-in for the Unity engine: Transform and RectTransform (hierarchy, local and world space).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Vector3 mLocalPosition;
        internal Quaternion mLocalRotation = Quaternion.identity;
        internal Vector3 mLocalScale = Vector3.one;
        internal Transform mParent;
        internal List<Transform> mChildren = new List<Transform>();

        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }

        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
            set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }
        public Vector3 lossyScale
        {
            get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            for (Transform t = this; t != null; t = t.mParent)
            {
                p = t.mLocalRotation * Vector3.Scale(t.mLocalScale, p) + t.mLocalPosition;
            }
            return p;
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (mParent != null) p = mParent.InverseTransformPoint(p);
            p = Quaternion.Inverse(mLocalRotation) * (p - mLocalPosition);
            return new Vector3(Div(p.x, mLocalScale.x), Div(p.y, mLocalScale.y), Div(p.z, mLocalScale.z));
        }
        private static float Div(float a, float b) => b == 0 ? float.NaN : a / b;

        public Transform parent { get { return mParent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.mParent != null) t = t.mParent; return t; } }
        public int childCount => mChildren.Count;
        public Transform GetChild(int index) => mChildren[index];
        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.mParent)
            {
                if (ReferenceEquals(t, p)) return true;
            }
            return false;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, mParent) || mDestroyed || (p != null && p.IsChildOf(this))) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool wasActive = mGameObject.activeInHierarchy;
            Transform rootBefore = root;
            Siblings().Remove(SiblingKey);
            mParent = p;
            if (p != null) p.mChildren.Add(this);
            else
            {
                GameObject rb = rootBefore.mGameObject;
                mGameObject.mPersistent = rb.mPersistent;
                mGameObject.mAsset = rb.mAsset;
                if (!rb.mAsset) (rb.mPersistent ? EngineHost.sPersistentRoots : EngineHost.sSceneRoots).Add(mGameObject);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                mLocalScale = new Vector3(ps.x == 0 ? scale.x : scale.x / ps.x, ps.y == 0 ? scale.y : scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
            }
            bool active = mGameObject.activeInHierarchy;
            if (active && !wasActive) EngineHost.AwakeTree(mGameObject);
            else if (wasActive && !active) EngineHost.StopInactiveCoroutines();
        }

        internal IList Siblings()
        {
            if (mParent != null) return mParent.mChildren;
            GameObject go = mGameObject;
            if (go.mPersistent) return EngineHost.sPersistentRoots;
            return go.mAsset ? (IList)new List<GameObject>() : EngineHost.sSceneRoots;
        }
        private object SiblingKey => mParent != null ? (object)this : mGameObject;

        public int GetSiblingIndex() => Siblings().IndexOf(SiblingKey);
        public void SetSiblingIndex(int index)
        {
            IList list = Siblings();
            object key = SiblingKey;
            if (!list.Contains(key)) return;
            list.Remove(key);
            list.Insert(System.Math.Max(0, System.Math.Min(index, list.Count)), key);
        }

        internal void ConvertToRect()
        {
            var rt = new RectTransform();
            rt.mGameObject = mGameObject;
            rt.CopyFrom(this);
            rt.mParent = mParent;
            rt.mChildren = mChildren;
            foreach (Transform c in mChildren) c.mParent = rt;
            if (mParent != null) mParent.mChildren[mParent.mChildren.IndexOf(this)] = rt;
            mGameObject.mComponents[mGameObject.mComponents.IndexOf(this)] = rt;
            mGameObject.mTransform = rt;
            mChildren = new List<Transform>();
            mDestroyed = true;
        }

        internal virtual void CopyFrom(Transform src)
        {
            mLocalPosition = src.mLocalPosition;
            mLocalRotation = src.mLocalRotation;
            mLocalScale = src.mLocalScale;
        }
    }

    public sealed class RectTransform : Transform
    {
        private Vector2 mSizeDelta = new Vector2(100, 100);
        private Vector2 mPivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Unlike Unity, which measures anchoredPosition from the anchor reference point, this stub
        /// has no anchors: it reads and writes the x and y of the local position directly, keeping
        /// z.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return mLocalPosition; }
            set { mLocalPosition = new Vector3(value.x, value.y, mLocalPosition.z); }
        }
        public Vector2 sizeDelta { get { return mSizeDelta; } set { mSizeDelta = value; } }
        public Vector2 pivot { get { return mPivot; } set { mPivot = value; } }
        /// <summary>
        /// The rect here comes from sizeDelta and pivot alone; Unity also adds the parent's size
        /// between the anchors to sizeDelta, so stretched elements come out larger there.
        /// </summary>
        public Rect rect => new Rect(-mSizeDelta.x * mPivot.x, -mSizeDelta.y * mPivot.y, mSizeDelta.x, mSizeDelta.y);

        internal override void CopyFrom(Transform src)
        {
            base.CopyFrom(src);
            if (src is RectTransform r)
            {
                mSizeDelta = r.mSizeDelta;
                mPivot = r.mPivot;
            }
        }
    }
}
