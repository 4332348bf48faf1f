// Stand-in for the Unity engine (UnityEngine): the base object, with Unity's null rule and deferred Destroy.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        static int sNextId;
        readonly int mInstanceId = ++sNextId;
        internal bool mDestroyed;

        string mName = "";

        /// <summary>A component's name is its game object's, as in the engine.</summary>
        public string name
        {
            get => this is Component c && !ReferenceEquals(c.mGameObject, null) ? c.mGameObject.name : mName;
            set { if (this is Component c && !ReferenceEquals(c.mGameObject, null)) c.mGameObject.name = value; else mName = value; }
        }

        public int GetInstanceID() => mInstanceId;

        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.mDestroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool ax = Alive(x), ay = Alive(y);
            if (!ax || !ay) return ax == ay;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => Alive(exists);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);

        public override int GetHashCode() => mInstanceId;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj)
        {
            if (Alive(obj)) Player.QueueDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child's root is marked to be kept, where Unity accepts only root objects and logs
            // a warning for a child.
            if (go != null) go.transform.root.gameObject.mKeepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Player.Clone(original);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object clone = Player.Clone(original);
            Transform t = clone as Transform ?? (clone as GameObject)?.transform ?? (clone as Component)?.transform;
            if (t != null) { t.localPosition = position; t.localRotation = rotation; }
            return clone;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Player.Objects.ToList())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                found.AddRange(go.mComponents.OfType<T>().Where(c => Alive(c)));
            }
            return found.ToArray();
        }
    }
}
