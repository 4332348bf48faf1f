/*
 * Turns typed characters into per-key Pressed, Pressing and Release callbacks. Each Update reads
 * the characters Unity collected this frame and creates one dtNKeyEventData per new upper-cased
 * character code. Each record then polls Unity for whether its key is still down. Records write
 * their state into the shared KeyStates dictionary, and a final pass over it raises the events,
 * moving Pressed to Pressing and Release to None. A record that reaches Release, or whose
 * character can't be mapped to a Unity key, is flagged and removed on a later Update.
 */
#region Using Statements

using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.core.events;
using UnityEngine;

#endregion // Using Statements


namespace Assets.Scripts.com.dravazo.framework.core.input.keyboard
{
    // This class receives some keyboard's info like what key was pressed.
    public sealed class NKeyboardHandler 
    {
        #region Declaration

        /// <summary>
        /// Receives the event kind and the key, so one delegate can serve several kinds.
        /// </summary>
        public delegate void CallbackFunction (NTouchEvent keyEvent, EnumNKeyCode keyCode);

        /// <summary>
        /// Keyed by the upper-cased character code, so 'a' and 'A' share a record. Holds only the
        /// keys currently being followed.
        /// </summary>
        Dictionary<int, dtNKeyEventData> mKeysEventData;
        /// <summary>
        /// Written by the records during Update and read by the event pass. Entries are never
        /// removed, so a key that finished its press rests at None.
        /// </summary>
        Dictionary<EnumNKeyCode, NTouchEvent> mKeyStates;

        #endregion // Declaration

        #region Constructor

        internal NKeyboardHandler ()
        {
            mKeyStates = new Dictionary<EnumNKeyCode, NTouchEvent>();
            mKeysEventData = new Dictionary<int, dtNKeyEventData>();
        }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Exposes the live dictionary so each dtNKeyEventData can write its key's state into it.
        /// </summary>
        internal Dictionary<EnumNKeyCode, NTouchEvent> KeyStates {
            get { return mKeyStates; }
        }

        #endregion // Properties

        #region Events

        event CallbackFunction mOnTouchPressed;
        event CallbackFunction mOnTouchRelease;
        event CallbackFunction mOnTouchPressing;

        /// <summary>
        /// Kinds other than Pressed, Pressing and Release are ignored.
        /// </summary>
        internal void AddEventListener(NTouchEvent keyEvent, CallbackFunction target)
        {
            switch (keyEvent)
            {
                case NTouchEvent.Pressed:
                    mOnTouchPressed += target;
                    break;

                case NTouchEvent.Pressing:
                    mOnTouchPressing += target;
                    break;

                case NTouchEvent.Release:
                    mOnTouchRelease += target;
                    break;
            }
        }
        internal void RemoveEventListener(NTouchEvent keyEvent, CallbackFunction target)
        {
            switch (keyEvent)
            {
                case NTouchEvent.Pressed:
                    mOnTouchPressed -= target;
                    break;

                case NTouchEvent.Pressing:
                    mOnTouchPressing -= target;
                    break;

                case NTouchEvent.Release:
                    mOnTouchRelease -= target;
                    break;
            }
        }

        #endregion // Events

        #region Methods

        /// <summary>
        /// Rejects only the code equal to EnumNKeyCodeFilter.SpecialN and passes every other code.
        /// The ref argument is read but never changed.
        /// </summary>
        bool IsEnableCharacter (ref int keyCode)
        {
            bool enable = true;
            switch ((EnumNKeyCodeFilter)keyCode)
            {
                case EnumNKeyCodeFilter.SpecialN:
                    enable = false;
                    break;
            }
            
            return enable;
        }

        #endregion // Methods

        #region Update
        /// <summary>
        /// Call once per frame, and keep the three passes in this order. Records are created first,
        /// so a key typed this frame gets Pressed from its first record Update, and the event pass
        /// then sends it in the same call.
        /// </summary>
        internal void Update (float dt)
        {
            // Get the ascii codes from the characters that the user has been pressed.
            string inputString = Input.inputString;
            // An empty string creates no records, but existing records are still updated below.
            int inputStringLenght = inputString.Length;

            if (inputStringLenght > 0)
            {
                for (int i = 0; i < inputStringLenght; i++)
                {
                    // The actual letter.
                    string stringLetter = inputString[i].ToString();

                    // The ascii key.
                    int keyCode = stringLetter.ToUpper()[0];

                    // The upper-cased character code serves as both the dictionary key and, inside
                    // the record, the EnumNKeyCode.
                    if (IsEnableCharacter(ref keyCode))
                    {
                        // Is not already added?
                        if (!mKeysEventData.ContainsKey(keyCode))
                        {
                            // Add the keycode with it's state.
                            dtNKeyEventData newKeyEvent = dtNKeyEventData.Empty;
                            // Empty returns a struct copy, so Create fills a fresh value and the
                            // shared default stays unchanged.
                            newKeyEvent.Create(this, ref stringLetter);

                            // Characters repeated while the key is held are skipped by the check
                            // above, so a held key yields one record and one Pressed.
                            mKeysEventData[keyCode] = newKeyEvent;
                        }
                    }
                }
            }

            // Update the states of every one the event key data.
            for (int i = 0; i < mKeysEventData.Keys.Count; i++)
            {
                int keyCode = mKeysEventData.Keys.ElementAt(i);
                dtNKeyEventData eventData = mKeysEventData[keyCode];

                if (!eventData.IsWaitingForDelete)
                {
                    eventData.Update(dt);
                    // The record is a struct copied out of the dictionary, so it must be stored
                    // again to keep the state that Update changed.
                    mKeysEventData[keyCode] = eventData;
                }
                else
                {
                    // Drops records flagged in an earlier Update, whether released or unmappable.
                    // The index steps back so the next record is not skipped.
                    mKeysEventData.Remove(mKeysEventData.Keys.ElementAt(i));
                    i--;
                }
            }

            // Handle events.
            for (int i = 0; i < mKeyStates.Keys.Count; i++)
            {
                EnumNKeyCode key = mKeyStates.Keys.ElementAt(i);

                // Trace for 'a' held in frames 1 to 3 and up in frame 4. Frame 1: the record goes
                // from None to Pressed, and this pass sends Pressed and stores Pressing. Frames 2
                // and 3 send Pressing. Frame 4: the record reports Release, and this pass sends it
                // and stores None. Frame 5 removes the record.
                switch (mKeyStates[key])
                {
                    case NTouchEvent.Pressed:
                        if (mOnTouchPressed != null)
                            mOnTouchPressed (NTouchEvent.Pressed, key);
                        // Advancing here means Pressed is sent only once for the press.
                        mKeyStates[key] = NTouchEvent.Pressing;
                        break;

                    case NTouchEvent.Pressing:
                        if (mOnTouchPressing != null)
                            mOnTouchPressing (NTouchEvent.Pressing, key);
                        break;

                    case NTouchEvent.Release:
                        if (mOnTouchRelease != null)
                            mOnTouchRelease (NTouchEvent.Release, key);
                        // None matches no case, so nothing more fires for this key until a new
                        // press writes a state.
                        mKeyStates[key] = NTouchEvent.None;
                        break;
                }
            }
        }
        #endregion // Update 
    }

    
    /// <summary>
    /// Per-character record that knows how to ask Unity about its key, by name for letters and
    /// digits and by KeyCode otherwise. It runs a small state machine: None, then Pressed, then
    /// Pressing, then Release.
    /// </summary>
    internal struct dtNKeyEventData
    {
        #region Declaration
        /// <summary>
        /// Shared default value handed out by Empty; because each read returns a copy, it is never
        /// modified.
        /// </summary>
        static dtNKeyEventData M_Empty = new dtNKeyEventData();

        bool mIsWaitingForDelete;
        bool mIsLetterOrDigit;
        string mInputLetter;
        string mRawStringLetter;
        KeyCode mUnityKeyCode;
        /// <summary>
        /// The upper-cased character code cast to the enum, used as this record's key in KeyStates.
        /// </summary>
        EnumNKeyCode mInternalKeyCode; // This should be the ascii code for that character.
        NTouchEvent mKeyState;

        /// <summary>
        /// The handler whose KeyStates this record writes to; set by Create.
        /// </summary>
        NKeyboardHandler mKeyboardHandler;
        #endregion // Declaration

        #region Properties
        public static dtNKeyEventData Empty {
            get {
                return M_Empty;
            }
        }

        internal bool IsWaitingForDelete {
            get { 
                return mIsWaitingForDelete; 
            }
        }
        #endregion // Properties

        #region Methods
        /// <summary>
        /// Must be called before Update. Letters and digits are queried later by their lower-case
        /// name. Any other character must match one of the listed enum values, or the record is
        /// flagged for deletion at once and never reports a state.
        /// </summary>
        internal void Create (NKeyboardHandler kHandler, ref string stringLetter)
        {
            mKeyboardHandler = kHandler;
            mRawStringLetter = stringLetter;
            mKeyState = NTouchEvent.None;
            mIsWaitingForDelete = false;

            int keyCode = mRawStringLetter.ToUpper()[0];
            mInternalKeyCode = (EnumNKeyCode)keyCode;
            // The lower-case form is the name later passed to the string overloads of GetKey and
            // GetKeyUp.
            mInputLetter = mRawStringLetter.ToLower();
            mIsLetterOrDigit = char.IsLetterOrDigit(stringLetter[0]);
            // Only characters that are neither letters nor digits need an explicit Unity KeyCode.
            if (!mIsLetterOrDigit)
            {
                switch (mInternalKeyCode)
                {
                    case EnumNKeyCode.BackSpace:
                        mUnityKeyCode = KeyCode.Backspace;
                        break;

                    case EnumNKeyCode.Space:
                        mUnityKeyCode = KeyCode.Space;
                        break;

                    case EnumNKeyCode.Comma:
                        mUnityKeyCode = KeyCode.Comma;
                        break;

                    case EnumNKeyCode.Period:
                        mUnityKeyCode = KeyCode.Period;
                        break;

                    case EnumNKeyCode.Enter:
                        mUnityKeyCode = KeyCode.Return;
                        break;

                    case EnumNKeyCode.Esc:
                        mUnityKeyCode = KeyCode.Escape;
                        break;

                    case EnumNKeyCode.Tab:
                        mUnityKeyCode = KeyCode.Tab;
                        break;

                    case EnumNKeyCode.Left:
                        mUnityKeyCode = KeyCode.LeftArrow;
                        break;

                    case EnumNKeyCode.Right:
                        mUnityKeyCode = KeyCode.RightArrow;
                        break;

                    case EnumNKeyCode.Up:
                        mUnityKeyCode = KeyCode.UpArrow;
                        break;

                    case EnumNKeyCode.Down:
                        mUnityKeyCode = KeyCode.DownArrow;
                        break;

                    default:
                        // An unmapped character has no key to poll, so the record is removed on
                        // the next handler Update.
                        mIsWaitingForDelete = true;
                        break;
                }
            }
            else 
            {
                try 
                { 
                    // The result is discarded; the call only checks whether Unity accepts this key
                    // name, since the string overloads throw for names they don't know.
                    Input.GetKeyDown (mInputLetter); 
                } 
                catch (System.Exception)
                {
                    mIsWaitingForDelete = true;
                    // Such a record writes no state and is removed on the next handler Update.
                    WrapperReference.LogError("NKeyboardHandler::KeyCode: " + mInputLetter + " doesn't exists.");
                }
            }
        }

        /// <summary>
        /// Does nothing once the record is flagged. The first call moves None to Pressed without
        /// polling, so a new record always reports a press.
        /// </summary>
        internal void Update (float dt)
        {
            // No waiting to be deleted?
            if (!mIsWaitingForDelete)
            {
                // State machine.
                switch (mKeyState)
                {
                    case NTouchEvent.None:
                        mKeyState = NTouchEvent.Pressed;
                        break;

                    default:
                        // Later calls report Release when Unity reports the key coming up this
                        // frame.
                        bool keyReleased = mIsLetterOrDigit ? Input.GetKeyUp(mInputLetter) : Input.GetKeyUp(mUnityKeyCode); // Released.
                        if (keyReleased)        
                            mKeyState = NTouchEvent.Release;        
                        else
                        {
                            bool keyPressed = mIsLetterOrDigit ? Input.GetKey(mInputLetter) : Input.GetKey(mUnityKeyCode); // Pressed.
                            // A key that is simply not held this frame, without an up event, is
                            // also treated as a release.
                            mKeyState = keyPressed ? NTouchEvent.Pressing : NTouchEvent.Release;
                        }
                        break;
                }

                if (mKeyState.Equals(NTouchEvent.Release))
                    mIsWaitingForDelete = true;
                
                // The state is written even on Release, so the handler's event pass still sends
                // Release before the flagged record is removed.
                mKeyboardHandler.KeyStates[mInternalKeyCode] = mKeyState;
            }
        }
        #endregion // Methods 
    }
}
