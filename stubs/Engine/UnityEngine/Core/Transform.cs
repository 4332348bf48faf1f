// Stand-in for the Unity engine (UnityEngine): the transform hierarchy (position and scale; rotation is kept, not applied).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();

        public Vector3 localPosition { get; set; } = Vector3.zero;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public int childCount => mChildren.Count;

        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException here, where Unity throws a
        /// UnityException.
        /// </summary>
        public Transform GetChild(int index) => mChildren[index];

        public Transform root => mParent == null ? this : mParent.root;

        public Transform parent
        {
            get => mParent;
            set => SetParent(value, true);
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position, scale = lossyScale;
            mParent?.mChildren.Remove(this);
            mParent = newParent;
            newParent?.mChildren.Add(this);
            if (worldPositionStays)
            {
                position = world;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScale;
                if (mParent == null) return s;
                Vector3 p = mParent.lossyScale;
                return new Vector3(s.x * p.x, s.y * p.y, s.z * p.z);
            }
        }

        public Vector3 position
        {
            get
            {
                if (mParent == null) return localPosition;
                Vector3 p = mParent.lossyScale, l = localPosition;
                return mParent.position + new Vector3(l.x * p.x, l.y * p.y, l.z * p.z);
            }
            set
            {
                if (mParent == null) { localPosition = value; return; }
                Vector3 p = mParent.lossyScale, d = value + mParent.position * -1f;
                localPosition = new Vector3(Div(d.x, p.x), Div(d.y, p.y), Div(d.z, p.z));
            }
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;
    }
}
