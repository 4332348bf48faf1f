/*
 * Axis event modes: raised when the axis value changes, or in realtime.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framework.core.input.joystick
{
    public enum NEnumAxisEvent
    {

        Changed,

        Realtime
    }

}
