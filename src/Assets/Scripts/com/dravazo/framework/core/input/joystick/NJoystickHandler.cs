/*
 * Tracks one game controller through Unity's legacy Input API and turns its state into callbacks.
 * Callers register key codes with AddKey and axis names with AddAxis, subscribe through the
 * Add...Listener methods, then call Update once per frame. Update first decides whether any
 * non-empty joystick name is reported. Only then does UpdateKeys walk each held key through
 * Pressed, Pressing and Release, and UpdateAxis report readings as Realtime and Changed events.
 * Free drops every subscriber and registration, leaving the handler with nothing to poll.
 */
#region Using Statements

using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.com.dravazo.framework.core.input.keyboard;
using Assets.Scripts.com.dravazo.framewok.core.events;
using UnityEngine;

#endregion // Using Statements

namespace Assets.Scripts.com.dravazo.framework.core.input.joystick
{
    // This class describes a joystick.
    public class NJoystickHandler
    {
        #region Declaration

        /// <summary>
        /// Starting value that AddAxis stores for each axis, so the first reading that differs from
        /// 0 raises Changed, while an axis resting at 0 raises none.
        /// </summary>
        private const float DefaultAxisValue = 0;

        /// <summary>
        /// The callback receives the event kind it fired for along with the key, so one delegate
        /// attached to several kinds can tell them apart by the first argument.
        /// </summary>
        public delegate void CallbackFunctionKey(NTouchEvent keyEvent, EnumNKeyCode keyCode);
        public delegate void CallbackFunctionAxis(NEnumAxisEvent keyEvent, string axisName, float value);



        /// <summary>
        /// Recomputed by every Update from Input.GetJoystickNames; false until the first Update
        /// runs.
        /// </summary>
        bool mIsConnected;
        readonly int mJoystickIndex;
        /// <summary>
        /// Update sets this to the first non-empty reported name. When no name is non-empty it
        /// keeps the last name looked at, and when the list is null it keeps its previous value.
        /// </summary>
        string mJoystickName;

        // AXIS.
        List<string> mAxis_ToListen;
        /// <summary>
        /// Last value seen per axis, compared with each frame's reading in UpdateAxis. AddAxis
        /// creates an entry for every name it puts in mAxis_ToListen, so the lookup there always
        /// finds one.
        /// </summary>
        Dictionary<string, float> mAxis_Values;

        // KEYS
        Dictionary<EnumNKeyCode, NTouchEvent> mKC_Events;
        /// <summary>
        /// Key codes polled each frame. mKC_Events holds only the keys currently down, mapped to
        /// whether their Pressed event has been sent yet.
        /// </summary>
        List<EnumNKeyCode> mKC_ToListen;

        #endregion // Declaration

        #region Constructor

        public NJoystickHandler (int joystickIndex)
        {
            mJoystickIndex = joystickIndex;
            mIsConnected = false;

            // AXIS.
            mAxis_ToListen = new List<string>();
            mAxis_Values = new Dictionary<string, float>();

            // KEYS
            mKC_ToListen = new List<EnumNKeyCode>();
            mKC_Events = new Dictionary<EnumNKeyCode, NTouchEvent>();            
        }

        #endregion // Constructor

        #region Properties
        public bool IsConnected {
            get {
                return mIsConnected;
            }
        }
        public string JoystickName {
            get {
                return mJoystickName;
            }
        }

        #endregion // Properties

        #region Events

        /// <summary>
        /// Private multicast events that outside code reaches only through AddKeyEventListener and
        /// RemoveKeyEventListener.
        /// </summary>
        event CallbackFunctionKey mOnKeyPressed;
        event CallbackFunctionKey mOnKeyRelease;
        event CallbackFunctionKey mOnKeyPressing;
        /// <summary>
        /// Routes the subscription by event kind; any other kind, such as None, is ignored without
        /// error.
        /// </summary>
        public void AddKeyEventListener(NTouchEvent keyEvent, CallbackFunctionKey target)
        {
            switch (keyEvent)
            {
                case NTouchEvent.Pressed:
                    mOnKeyPressed += target;
                    break;

                case NTouchEvent.Pressing:
                    mOnKeyPressing += target;
                    break;

                case NTouchEvent.Release:
                    mOnKeyRelease += target;
                    break;
            }
        }
        public void RemoveKeyEventListener(NTouchEvent keyEvent, CallbackFunctionKey target)
        {
            switch (keyEvent)
            {
                case NTouchEvent.Pressed:
                    mOnKeyPressed -= target;
                    break;

                case NTouchEvent.Pressing:
                    mOnKeyPressing -= target;
                    break;

                case NTouchEvent.Release:
                    mOnKeyRelease -= target;
                    break;
            }
        }



        /// <summary>
        /// Realtime fires for every listened axis each frame, while Changed fires only when the
        /// value moved.
        /// </summary>
        event CallbackFunctionAxis mOnAxisChanged;
        event CallbackFunctionAxis mOnAxisRealtime;
        /// <summary>
        /// Kinds other than Changed and Realtime are ignored.
        /// </summary>
        public void AddAxisEventListener(NEnumAxisEvent keyEvent, CallbackFunctionAxis target)
        {
            switch (keyEvent)
            {
                case NEnumAxisEvent.Changed:
                    mOnAxisChanged += target;
                    break;

                case NEnumAxisEvent.Realtime:
                    mOnAxisRealtime += target;
                    break;
            }
        }
        public void RemoveAxisEventListener(NEnumAxisEvent keyEvent, CallbackFunctionAxis target)
        {
            switch (keyEvent)
            {
                case NEnumAxisEvent.Changed:
                    mOnAxisChanged -= target;
                    break;

                case NEnumAxisEvent.Realtime:
                    mOnAxisRealtime -= target;
                    break;
            }
        }

        #endregion // Events

        #region Methods
        /// <summary>
        /// A key added twice stays in the list twice, but UpdateKeys tracks it only once because
        /// mKC_Events is checked before inserting.
        /// </summary>
        public void AddKey (EnumNKeyCode keyCode)
        {
            mKC_ToListen.Add(keyCode);
        }

        /// <summary>
        /// Adding the same axis twice makes Realtime fire twice per frame for it and resets its
        /// stored value to DefaultAxisValue.
        /// </summary>
        public void AddAxis(string axisName)
        {
            mAxis_ToListen.Add(axisName);
            mAxis_Values[axisName] = DefaultAxisValue;
        }


        /// <summary>
        /// A key found held is inserted as Pressed and reported in the same call. For a key down in
        /// frames 1 to 3, frame 1 sends Pressed and moves it to Pressing, and frames 2 and 3 send
        /// Pressing. The first frame it is up sends Release and drops it.
        /// </summary>
        void UpdateKeys (float dt)
        {
            // Add listening (new) keys.
            for (int i = 0; i < mKC_ToListen.Count; i++)
            {
                EnumNKeyCode keyCode = mKC_ToListen[i];
                if (!mKC_Events.ContainsKey(keyCode))
                {
                    // The enum value is cast straight to Unity's KeyCode, so each EnumNKeyCode
                    // used here must share the numeric value of the Unity key it stands for.
                    if (Input.GetKey((KeyCode)keyCode))
                    {
                        mKC_Events[keyCode] = NTouchEvent.Pressed;
                    }
                }
            }

            // Indexed walk with ElementAt lets entries be removed mid-loop; the count is read
            // again on every pass.
            for (int i = 0; i < mKC_Events.Keys.Count; i++)
            {
                EnumNKeyCode keyCode = mKC_Events.Keys.ElementAt(i);
                if (Input.GetKey((KeyCode)keyCode))
                {
                    // Reads the state at the same index, relying on a Dictionary enumerating Keys
                    // and Values in matching order.
                    NTouchEvent nTouchEvent = mKC_Events.Values.ElementAt(i);
                    switch (nTouchEvent)
                    {
                        case NTouchEvent.Pressed:
                            // The state advances before the callback, so Pressed is sent at most
                            // once per press.
                            mKC_Events[keyCode] = NTouchEvent.Pressing;
                            if (mOnKeyPressed != null)
                                mOnKeyPressed(NTouchEvent.Pressed, keyCode);
                            break;

                        case NTouchEvent.Pressing:
                            if (mOnKeyPressing != null)
                                mOnKeyPressing(NTouchEvent.Pressing, keyCode);
                            break;
                    }
                }
                else
                {
                    mKC_Events.Remove(keyCode);
                    // Steps back so the entry that now sits at this index is not skipped.
                    i--;

                    // Release fires once, on the first polled frame the key is up. Entries are
                    // kept while disconnected, so a key let go during that time reports Release
                    // once polling resumes.
                    if (mOnKeyRelease != null)
                        mOnKeyRelease(NTouchEvent.Release, keyCode);
                }
            }
        }


        /// <summary>
        /// Realtime reports every listened axis each frame, including 0; Changed only when the
        /// value differs from the last one seen (DefaultAxisValue at first).
        /// </summary>
        void UpdateAxis (float dt)
        {
            for (int i = 0; i < mAxis_ToListen.Count; i++)
            {
                string axisName = mAxis_ToListen[i];
                float newAxisValue = Input.GetAxis(axisName);

                if (mOnAxisRealtime != null)
                    mOnAxisRealtime(NEnumAxisEvent.Realtime, axisName, newAxisValue);

                // Exact float comparison: any difference counts as a change. Readings 0, 0.5, 0.5,
                // 0 send Realtime four times and Changed twice, for 0.5 and then 0.
                if (mAxis_Values[axisName] != newAxisValue)
                {
                    mAxis_Values[axisName] = newAxisValue;
                    if (mOnAxisChanged != null)
                        mOnAxisChanged(NEnumAxisEvent.Changed, axisName, newAxisValue);
                }
            }
        }

        #endregion // Methods

        #region Update
        /// <summary>
        /// Call once per frame. While no joystick is reported, key and axis polling is skipped
        /// entirely and tracked key states stay as they are.
        /// </summary>
        public void Update (float dt)
        {
            string[] joystickNames = Input.GetJoystickNames();
            bool isConnected = false;
            // A null name list leaves isConnected false.
            if (joystickNames != null)
            {
                if (joystickNames.Length > 0)
                {
                    // The controller counts as connected when any reported name is non-empty, and
                    // the first such name wins.
                    for (int i = 0; i < joystickNames.Length; i++)
                    {
                        mJoystickName = joystickNames[i];
                        if (mJoystickName.Length > 0)
                        {
                            isConnected = true;
                            break;
                        }
                    }
                }
                else
                {
                    isConnected = false;
                }
            }
            mIsConnected = isConnected;

            // LOGIC.
            if (mIsConnected)
            {
                UpdateKeys (dt);
                UpdateAxis (dt);
            }
        }
        #endregion // Update 

        #region Free
        /// <summary>
        /// IsConnected and JoystickName are not reset; the next Update refreshes them. The handler
        /// can be reused by registering keys and axes again.
        /// </summary>
        public void Free ()
        {
            mOnKeyPressed = mOnKeyPressing = mOnKeyRelease = null;
            mOnAxisChanged = mOnAxisRealtime = null;
            mKC_ToListen.Clear();
            mKC_Events.Clear();
            mAxis_ToListen.Clear();
            mAxis_Values.Clear();
        }
        #endregion // Free
    }
}
