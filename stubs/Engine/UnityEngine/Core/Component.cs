// Stand-in for the Unity engine (UnityEngine): components and behaviours.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject mGameObject;
        internal bool mAwoken;
        internal bool mStarted;

        public GameObject gameObject => mGameObject;

        public Transform transform => mGameObject?.transform;

        public T GetComponent<T>() => mGameObject.GetComponent<T>();

        public Component GetComponent(Type type) => mGameObject.GetComponent(type);

        internal virtual Component CloneFor(GameObject owner)
        {
            // A shallow copy: lists and arrays stay shared with the original, where Unity's
            // Instantiate gives the copy its own.
            var copy = (Component)MemberwiseClone();
            copy.mGameObject = owner;
            copy.mAwoken = false;
            copy.mStarted = false;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }
}
