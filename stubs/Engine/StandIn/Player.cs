// Stand-in for the Unity engine: the host's side of the player (build list, level hook, frames, application messages).
// Only the host (example/) and the tests call it; the project's code never does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static partial class Player
    {
        /// <summary>Level names in build order (Application.LoadLevel(int) indexes it).</summary>
        public static string[] BuildList = new string[0];

        /// <summary>Called after a level is loaded, with its name: fills the level with what its scene holds.</summary>
        public static Action<string> LevelHook;

        public static string PersistentDataPath;

        public static RuntimePlatform Platform = RuntimePlatform.WindowsPlayer;

        /// <summary>Every line written through Debug.</summary>
        public static readonly List<string> Log = new List<string>();

        public static bool EchoLog = true;

        internal static int sLoadedLevel = -1;
        internal static string sLoadedLevelName = "";

        static readonly List<GameObject> sObjects = new List<GameObject>();
        static readonly List<Object> sDestroyQueue = new List<Object>();
        static readonly List<(string name, bool additive, AsyncOperation op)> sLevelQueue = new List<(string, bool, AsyncOperation)>();
        static readonly Dictionary<(Type, string), MethodInfo> sMessages = new Dictionary<(Type, string), MethodInfo>();
        static GameObject sMouseOver, sMousePressed;

        internal static IEnumerable<GameObject> Objects => sObjects;

        internal static void Register(GameObject go) => sObjects.Add(go);

        /// <summary>Loads a level at once (the player's first level).</summary>
        public static void Start(string level)
        {
            LoadNow(level, false, null);
            EndOfFrame();
        }

        /// <summary>Runs one frame of dt seconds.</summary>
        public static void Step(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            MouseMessages();
            List<Behaviour> live = LiveBehaviours();
            foreach (Behaviour b in live.Where(b => !b.mStarted && Running(b))) { b.mStarted = true; Send(b, "Start"); }
            foreach (Behaviour b in live.Where(b => b.mStarted)) if (Running(b)) Send(b, "Update");
            foreach (Behaviour b in live.Where(b => b.mStarted)) if (Running(b)) Send(b, "LateUpdate");
            EndOfFrame();
        }

        public static void Pause(bool paused) => SendToAll("OnApplicationPause", paused);

        public static void Focus(bool focused) => SendToAll("OnApplicationFocus", focused);

        public static void Quit() => SendToAll("OnApplicationQuit");

        /// <summary>Destroys every object and forgets the loaded level (between tests).</summary>
        public static void Reset()
        {
            foreach (GameObject go in sObjects.Where(o => o.transform.mParent == null).ToList()) DestroyNow(go);
            sObjects.Clear();
            sDestroyQueue.Clear();
            sLevelQueue.Clear();
            sLoadedLevel = -1;
            sLoadedLevelName = "";
            sMouseOver = sMousePressed = null;
            TouchScreenKeyboard.sLast = null;
            EndFrameInput();
        }

        internal static string LevelName(int index) => BuildList[index];

        internal static AsyncOperation QueueLevel(string name, bool additive)
        {
            var op = new AsyncOperation();
            sLevelQueue.Add((name, additive, op));
            return op;
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!sDestroyQueue.Contains(obj)) sDestroyQueue.Add(obj);
        }

        internal static void Write(string prefix, object message)
        {
            string line = prefix + message;
            Log.Add(line);
            if (EchoLog) Console.WriteLine(line);
        }

        static bool Running(Behaviour b) => Object.Alive(b) && b.enabled && b.gameObject.activeInHierarchy;

        static List<Behaviour> LiveBehaviours() =>
            sObjects.Where(o => o.activeInHierarchy).SelectMany(o => o.mComponents.OfType<Behaviour>()).Where(b => b.mAwoken && Running(b)).ToList();

        static void EndOfFrame()
        {
            while (sDestroyQueue.Count > 0)
            {
                Object o = sDestroyQueue[0];
                sDestroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            while (sLevelQueue.Count > 0)
            {
                var (name, additive, op) = sLevelQueue[0];
                sLevelQueue.RemoveAt(0);
                LoadNow(name, additive, op);
                while (sDestroyQueue.Count > 0) { Object o = sDestroyQueue[0]; sDestroyQueue.RemoveAt(0); DestroyNow(o); }
            }
            EndFrameInput();
        }

        static void LoadNow(string name, bool additive, AsyncOperation op)
        {
            // A name missing from BuildList still loads here, with index -1, whereas Unity refuses
            // a level that is not added to the build settings and logs an error.
            int index = Array.IndexOf(BuildList, name);
            if (!additive)
            {
                foreach (GameObject root in sObjects.Where(o => o.transform.mParent == null && !o.mKeepOnLoad).ToList()) DestroyNow(root);
                sLoadedLevel = index;
                sLoadedLevelName = name;
                // Each non-additive load adds a fresh "Main Camera" at z -10 before LevelHook
                // runs, whereas Unity creates only what the scene itself holds.
                var camera = new GameObject("Main Camera").AddComponent<Camera>();
                camera.mIsMain = true;
                camera.transform.localPosition = new Vector3(0f, 0f, -10f);
            }
            try { LevelHook?.Invoke(name); }
            catch (Exception e) { Debug.LogException(e); }
            if (op != null) op.isDone = true;
        }

        static void DestroyNow(Object o)
        {
            if (!Object.Alive(o)) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.mChildren.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.mComponents.ToList()) DestroyComponent(c);
                go.transform.mParent?.mChildren.Remove(go.transform);
                go.mDestroyed = true;
                sObjects.Remove(go);
            }
            else if (o is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.gameObject.mComponents.Remove(c);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour && c.mAwoken) Send(c, "OnDestroy");
            c.mDestroyed = true;
        }

        internal static void Awake(Component c)
        {
            if (c.mAwoken || !(c is Behaviour)) return;
            c.mAwoken = true;
            Send(c, "Awake");
        }

        internal static void AwakePending(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.mComponents.ToList()) Awake(c);
            foreach (Transform child in go.transform.mChildren.ToList()) AwakePending(child.gameObject);
        }

        internal static Object Clone(Object original)
        {
            if (original is GameObject g) return CloneTree(g, null, g.name + "(Clone)");
            var c = (Component)original;
            GameObject copy = CloneTree(c.gameObject, null, c.gameObject.name + "(Clone)");
            return copy.mComponents[c.gameObject.mComponents.IndexOf(c)];
        }

        static GameObject CloneTree(GameObject source, Transform parent, string name)
        {
            var go = new GameObject(name) { layer = source.layer, mActiveSelf = source.mActiveSelf };
            Transform t = go.transform, st = source.transform;
            t.localPosition = st.localPosition;
            t.localScale = st.localScale;
            t.localRotation = st.localRotation;
            if (parent != null) { t.mParent = parent; parent.mChildren.Add(t); }
            foreach (Component c in source.mComponents.Skip(1)) go.mComponents.Add(c.CloneFor(go));
            foreach (Transform child in st.mChildren) CloneTree(child.gameObject, t, child.gameObject.name);
            if (parent == null) AwakePending(go);
            return go;
        }

        static void MouseMessages()
        {
            Camera camera = Camera.main;
            GameObject hit = null;
            if (camera != null && Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out RaycastHit info) && info.transform != null)
                hit = info.transform.gameObject;
            // Only OnMouseExit, OnMouseOver, OnMouseDown and OnMouseUp are sent here. Unity also
            // sends OnMouseEnter, OnMouseDrag and OnMouseUpAsButton, which no script receives in
            // this stub.
            if (sMouseOver != null && sMouseOver != hit) SendToObject(sMouseOver, "OnMouseExit");
            sMouseOver = hit;
            if (hit != null) SendToObject(hit, "OnMouseOver");
            if (hit != null && Input.GetMouseButtonDown(0)) { sMousePressed = hit; SendToObject(hit, "OnMouseDown"); }
            if (sMousePressed != null && Input.GetMouseButtonUp(0)) { SendToObject(sMousePressed, "OnMouseUp"); sMousePressed = null; }
        }

        static void SendToObject(GameObject go, string message)
        {
            foreach (Behaviour b in go.mComponents.OfType<Behaviour>().ToList()) if (b.mAwoken && Running(b)) Send(b, message);
        }

        static void SendToAll(string message, params object[] args)
        {
            foreach (Behaviour b in LiveBehaviours()) if (Running(b)) Send(b, message, args);
        }

        static void Send(Component c, string message, params object[] args)
        {
            MethodInfo method = FindMessage(c.GetType(), message);
            if (method == null || method.GetParameters().Length != args.Length) return;
            try { method.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static MethodInfo FindMessage(Type type, string message)
        {
            if (sMessages.TryGetValue((type, message), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(Component) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .FirstOrDefault(m => m.Name == message);
            return sMessages[(type, message)] = found;
        }
    }
}
