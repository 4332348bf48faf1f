// Stand-in for the Unity engine (UnityEngine): game objects, their components and the scene-object rule of GameObject.Find.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal bool mKeepOnLoad;
        internal bool mIsAsset;
        internal bool mIsSceneObject;
        readonly Transform mTransform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        GameObject(string name, bool register)
        {
            this.name = name;
            mTransform = new Transform { mGameObject = this };
            mComponents.Add(mTransform);
            if (register) Player.Register(this); else mIsAsset = true;
        }

        /// <summary>An asset object (a prefab placeholder): kept out of the scene, cloned by Instantiate.</summary>
        internal static GameObject CreateAsset(string name) => new GameObject(name, false);

        public GameObject gameObject => this;

        public Transform transform => mTransform;

        public int layer { get; set; }

        public bool activeSelf => mActiveSelf;

        public bool activeInHierarchy => !mDestroyed && !mIsAsset && mActiveSelf && (mTransform.mParent == null || mTransform.mParent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            mActiveSelf = value;
            if (value && activeInHierarchy) Player.AwakePending(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.mGameObject = this;
            mComponents.Add(c);
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            if (activeInHierarchy) Player.Awake(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            Component found = mComponents.FirstOrDefault(c => type.IsInstanceOfType(c) && Alive(c));
            if (found == null && mIsSceneObject && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type))
                found = AddComponent(type);
            return found;
        }

        /// <summary>
        /// Finds an active object by name (or a "parent/child" path). Scenes are not written: when none is found,
        /// an empty root object of that name is made in the loaded level, standing for the scene's object.
        /// </summary>
        public static GameObject Find(string name)
        {
            // The leading '/' is dropped, so "/a" also matches an "a" that has a parent, where
            // Unity looks only at root objects.
            string[] path = name.TrimStart('/').Split('/');
            foreach (GameObject go in Player.Objects.ToList())
            {
                if (!go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = path.Length - 2; i >= 0 && match; i--)
                {
                    t = t.mParent;
                    match = t != null && t.name == path[i];
                }
                if (match) return go;
            }
            var sceneObject = new GameObject(path[path.Length - 1]) { mIsSceneObject = true };
            return sceneObject;
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            var mesh = new Mesh();
            // Every primitive type gets this same flat 1×1 quad in the z = 0 plane and a
            // MeshCollider, where Unity builds each type's own shape with a matching collider such
            // as BoxCollider or SphereCollider.
            mesh.vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) };
            mesh.triangles = new[] { 0, 3, 1, 3, 0, 2 };
            go.AddComponent<MeshFilter>().mesh = mesh;
            go.AddComponent<MeshRenderer>();
            go.AddComponent<MeshCollider>();
            return go;
        }
    }
}
