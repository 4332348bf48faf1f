// Stand-in for the Unity engine (UnityEngine): the host's feed of input state, screen size, on-screen keyboard text and the Resources folder.
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    public static partial class Player
    {
        public static string ResourcesRoot { get; set; } = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Assets", "Resources");
        public static int ScreenWidth { get; set; } = 1024;
        public static int ScreenHeight { get; set; } = 768;

        public static Vector3 MousePosition { get; set; }
        public static bool MousePresent { get; set; } = true;
        public static bool TouchSupported { get; set; }
        public static Touch[] Touches { get; set; } = new Touch[0];
        // Characters typed this frame; cleared at the end of each frame.
        public static string InputString { get; set; } = "";
        public static string[] JoystickNames { get; set; } = new string[0];

        internal static readonly HashSet<int> sMouse = new(), sMouseDown = new(), sMouseUp = new();
        internal static readonly HashSet<string> sKeys = new(), sKeysDown = new(), sKeysUp = new();
        internal static readonly Dictionary<string, float> sAxes = new();

        public static void SetMouseButton(int button, bool pressed) => SetHeld(sMouse, sMouseDown, sMouseUp, button, pressed);
        public static void SetKey(string name, bool pressed) => SetHeld(sKeys, sKeysDown, sKeysUp, name.ToLowerInvariant(), pressed);
        public static void SetKey(KeyCode key, bool pressed) => SetKey(Input.KeyName(key), pressed);
        public static void SetAxis(string name, float value) => sAxes[name] = value;

        // A change of a held state raises its Down or Up edge for the current frame.
        static void SetHeld<T>(HashSet<T> held, HashSet<T> down, HashSet<T> up, T id, bool pressed)
        {
            if (pressed ? held.Add(id) : held.Remove(id))
                (pressed ? down : up).Add(id);
        }

        // The last keyboard opened by TouchScreenKeyboard.Open while it is not done, else null.
        public static TouchScreenKeyboard OpenKeyboard => TouchScreenKeyboard.sLast != null && !TouchScreenKeyboard.sLast.done ? TouchScreenKeyboard.sLast : null;

        public static void TypeIntoKeyboard(string line)
        {
            TouchScreenKeyboard keyboard = OpenKeyboard;
            if (keyboard == null)
                return;
            keyboard.text = line;
            keyboard.done = true;
            keyboard.active = false;
        }

        internal static void EndFrameInput()
        {
            sMouseDown.Clear(); sMouseUp.Clear(); sKeysDown.Clear(); sKeysUp.Clear();
            InputString = "";
        }
    }
}
