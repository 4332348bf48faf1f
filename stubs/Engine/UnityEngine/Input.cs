// Stand-in for the Unity engine (UnityEngine): input read from the state the host feeds through UnityEngine.StandIn.Player, and the on-screen keyboard.
using UnityEngine.StandIn;

namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition => Player.MousePosition;
        public static bool mousePresent => Player.MousePresent;
        public static bool touchSupported => Player.TouchSupported;
        public static Touch[] touches => Player.Touches;
        public static string inputString => Player.InputString;

        public static bool GetMouseButton(int button) => Player.sMouse.Contains(button);
        public static bool GetMouseButtonDown(int button) => Player.sMouseDown.Contains(button);
        public static bool GetMouseButtonUp(int button) => Player.sMouseUp.Contains(button);
        /// <summary>
        /// Any string is accepted and an unknown name gives false, where Unity throws an
        /// ArgumentException.
        /// </summary>
        public static bool GetKey(string name) => Player.sKeys.Contains(name.ToLowerInvariant());
        public static bool GetKey(KeyCode key) => GetKey(KeyName(key));
        public static bool GetKeyDown(string name) => Player.sKeysDown.Contains(name.ToLowerInvariant());
        public static bool GetKeyUp(string name) => Player.sKeysUp.Contains(name.ToLowerInvariant());
        public static bool GetKeyUp(KeyCode key) => GetKeyUp(KeyName(key));
        /// <summary>
        /// An axis the host never set gives 0 here, where Unity throws an ArgumentException for an
        /// axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => Player.sAxes.TryGetValue(axisName, out float value) ? value : 0;
        public static string[] GetJoystickNames() => Player.JoystickNames;

        // The engine's key name for a key code: "space", "up", "a", "," ...
        internal static string KeyName(KeyCode key) => key switch
        {
            KeyCode.Backspace => "backspace", KeyCode.Tab => "tab", KeyCode.Return => "return", KeyCode.Escape => "escape",
            KeyCode.Space => "space", KeyCode.UpArrow => "up", KeyCode.DownArrow => "down", KeyCode.RightArrow => "right",
            KeyCode.LeftArrow => "left",
            _ => (int)key > 32 && (int)key < 127 ? ((char)key).ToString().ToLowerInvariant() : key.ToString().ToLowerInvariant()
        };
    }

    public class TouchScreenKeyboard
    {
        internal static TouchScreenKeyboard sLast;

        TouchScreenKeyboard() { }
        public static bool hideInput { get; set; }
        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get; internal set; }
        public bool wasCanceled { get; internal set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline) =>
            sLast = new TouchScreenKeyboard { text = text, active = true };
    }
}
