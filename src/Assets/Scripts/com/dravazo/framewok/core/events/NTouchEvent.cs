using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.core.events
{
    /// <summary>
    /// Touch phases with power-of-two values and None as zero: pressed, click, pressing, release.
    /// </summary>
    public enum NTouchEvent
    {

        None = 0,

        Pressed = 1,

        Click = 2,

        Pressing = 4,

        Release = 8
    }

}
