using UnityEngine;

namespace Assets.Scripts.com.dravazo.framework.core.input.touch
{
    /// <summary>
    /// One touch or mouse button: its id, its state and position now and in the previous frame.
    /// </summary>
    public struct NTouchLocation
    {
        public static readonly NTouchLocation EMPTY = new NTouchLocation();

        public int Id;
        public NTouchLocationState State;
        public NTouchLocationState PrevState;
        public Vector2 Position;
        public Vector2 PrevPosition;
    }

}
