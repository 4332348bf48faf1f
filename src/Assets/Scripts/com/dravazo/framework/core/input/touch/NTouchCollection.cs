/*
 * Keeps a list of active touch points. They come from Unity touches or, when touch is unsupported
 * and a mouse is present, from mouse buttons 0 and 1. Update first ages the previous frame's
 * entries: Pressed becomes Moved, previous positions are saved, and ended entries are dropped. It
 * then applies this frame's input: a begin adds an entry, and other phases change the matching
 * entry's state and position. Entries are matched by finger id or mouse button index, and lookups
 * by id scan the list linearly.
 */
#region Using Statements

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.com.dravazo.framewok.core;

#endregion

namespace Assets.Scripts.com.dravazo.framework.core.input.touch
{
    // Represents the various screen touch that are happening at this moment.
    public sealed class NTouchCollection : List<NTouchLocation>
    {
        #region Declaration
        private const int MaximumTouchCount = 4;

        int mSourceWidth;
        int mSourceHeight;
        int mNewWidth;
        int mNewHeight;
        int mOffsetX;
        int mOffsetY;

        /// <summary>
        /// Both flags are read once in the constructor and cached for Update, so a touch screen or
        /// mouse attached later is not picked up.
        /// </summary>
        bool mTouchSupported;
        bool mMouseSupported;
        #endregion // Declaration

        #region Constructor

        internal NTouchCollection ()
            : base()
        {
            mOffsetX = 0;
            mOffsetY = 0;
            mTouchSupported = Input.touchSupported;
            mMouseSupported = Input.mousePresent;
        }

        internal NTouchCollection (IEnumerable<NTouchLocation> locations)
            : base (locations)
        {
            mOffsetX = 0;
            mOffsetY = 0;
            mTouchSupported = Input.touchSupported;
            mMouseSupported = Input.mousePresent;
        }

        #endregion // Constructor

        #region Properties

        public new bool IsReadOnly {
            get { return true; }
        }

        #endregion

        #region Methods

        /// <param name="id"> Touch id.</param>
        public bool FindById (int id, out NTouchLocation touchLocation)
        {
            // Linear search. When no entry has the id, touchLocation is a default NTouchLocation
            // and false is returned, so check the result before using it.
            int index = FindIndex(delegate (NTouchLocation t) { return t.Id == id; });
            if (index >= 0)
            {
                touchLocation = this[index];
                return true;
            }

            touchLocation = new NTouchLocation();
            return false;
        }

        /// <summary>
        /// Same scan as FindById, but returns the entry's position in the list, or -1 when it is
        /// absent.
        /// </summary>
        public int FindIndexById(int id, out NTouchLocation touchLocation)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Id == id)
                {
                    touchLocation = this[i];
                    return i;
                }
            }

            touchLocation = new NTouchLocation();
            return -1;
        }

        /// <summary>
        /// A second begin for an id already present only logs a warning and keeps the existing
        /// entry. A new entry starts with no history: PrevState Invalid and PrevPosition zero until
        /// the next Update copies its position.
        /// </summary>
        void AddTouch (int id, ref Vector2 position)
        {
            // Already registered?
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Id == id)
                {
                    WrapperReference.LogWarning("Attempted to re-add the same touch as a press.");
                    return;
                }
            }

            // Create and add the TouchLocation to the list.
            NTouchLocation touchLocation = NTouchLocation.EMPTY;
            touchLocation.Id = id;
            touchLocation.State = NTouchLocationState.Pressed;
            touchLocation.PrevState = NTouchLocationState.Invalid;
            touchLocation.Position = position;
            touchLocation.PrevPosition = Vector2.zero;
            Add(touchLocation);
        }

        /// <summary>
        /// Changes only the first entry with this id. An id with no entry is ignored, so idle mouse
        /// buttons and touches whose begin was never seen leave the list unchanged.
        /// </summary>
        void UpdateTouch (int id, NTouchLocationState state, ref Vector2 position)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Id == id)
                {
                    NTouchLocation touchLocation = this[i];
                    touchLocation.Position = position;
                    touchLocation.State = state;
                    // The changed copy is stored back through the indexer so the list holds the
                    // new state and position.
                    this[i] = touchLocation;
                    return;
                }
            }
        }

        /// <summary>
        /// Began adds an entry, Ended becomes Released and Canceled becomes Invalid. The next
        /// Update removes both of those.
        /// </summary>
        void RegisterTouches (ref Touch touch)
        {
            int id = touch.fingerId;
            Vector2 position = touch.position;

            switch (touch.phase)
            {
                case TouchPhase.Stationary:
                    UpdateTouch(id, NTouchLocationState.Stationary, ref position);
                    break;

                case TouchPhase.Moved:
                    UpdateTouch(id, NTouchLocationState.Moved, ref position);
                    break;

                case TouchPhase.Began:
                    AddTouch(id, ref position);
                    break;

                case TouchPhase.Ended:
                    UpdateTouch(id, NTouchLocationState.Released, ref position);
                    break;

                case TouchPhase.Canceled:
                    UpdateTouch(id, NTouchLocationState.Invalid, ref position);
                    break;
            }
        }

        /// <summary>
        /// The button index serves as the touch id. Down is checked first because GetMouseButton is
        /// also true on the frame of the press. A held button reports Moved whether or not the
        /// pointer moved. A button that is neither down nor up sends Invalid, which has no effect
        /// unless an entry exists.
        /// </summary>
        void RegisterMouse(int mouseButtonIndex)
        {
            Vector3 position = Input.mousePosition;
            Vector2 touchPosition = new Vector2 (position.x, position.y);

            if (Input.GetMouseButtonDown(mouseButtonIndex))
                AddTouch(mouseButtonIndex, ref touchPosition);
            
            else if (Input.GetMouseButton(mouseButtonIndex))
                UpdateTouch(mouseButtonIndex, NTouchLocationState.Moved, ref touchPosition);

            else if (Input.GetMouseButtonUp(mouseButtonIndex))
                UpdateTouch(mouseButtonIndex, NTouchLocationState.Released, ref touchPosition);
            
            else 
                UpdateTouch(mouseButtonIndex, NTouchLocationState.Invalid, ref touchPosition);
        }

        /// <summary>
        /// Trace for a finger that begins at (10,10), moves to (12,10), then lifts. After frame 1
        /// the entry is Pressed at (10,10). Frame 2 turns it to Moved with PrevPosition (10,10),
        /// then sets Position to (12,10). Frame 3 makes it Released. Frame 4 removes it.
        /// </summary>
        internal void Update (float dt)
        {
            // Walks backwards so RemoveAt only shifts entries already visited.
            for (int i = Count - 1; i >= 0; i--)
            {
                NTouchLocation touchLocation = this[i];
                switch (touchLocation.State)
                {
                    case NTouchLocationState.Pressed:
                        // Pressed lasts a single frame. PrevState is not changed here, so it stays
                        // Invalid until a later Moved step.
                        touchLocation.State = NTouchLocationState.Moved;
                        touchLocation.PrevPosition = touchLocation.Position;
                        this[i] = touchLocation;
                        break;

                    case NTouchLocationState.Moved:
                        touchLocation.PrevState = NTouchLocationState.Moved;
                        touchLocation.PrevPosition = touchLocation.Position;
                        this[i] = touchLocation;
                        break;

                    case NTouchLocationState.Stationary:
                        // Records Stationary as the previous state; the position is unchanged.
                        touchLocation.PrevState = this[i].State;
                        this[i] = touchLocation;
                        break;

                    case NTouchLocationState.Invalid:
                    case NTouchLocationState.Released:
                        // Released and Invalid entries stay visible for the one frame they were
                        // set in, and are dropped here before new input is applied.
                        RemoveAt(i);
                        break;
                }
            }

            // Register active touches.
            if (mTouchSupported)
            {
                // Touch input takes precedence; the mouse is read only when touch is unsupported.
                Touch[] touches = Input.touches;
                for (int i = 0; i < touches.Length; i++)
                {
                    Touch touch = touches[i];
                    RegisterTouches(ref touch);
                }
            }
            else if (mMouseSupported)
            {
                RegisterMouse (0);
                RegisterMouse (1);
            }
        }
        #endregion // Methods
    }
}
