/*
 * Touch collider functions a scene can handle, marked as flags, with None as zero, then pressed,
 * moved, stationary, released and invalid.
 */
using UnityEngine;
using System;

namespace Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data
{
    [Flags]
    public enum EnumNSceneFunctionalities
    {

        None = 0,
        
        OnTouchCollider_Pressed = 1,

        OnTouchCollider_Moved = 2,

        OnTouchCollider_Stationary = 3,

        OnTouchCollider_Release = 4,

        OnTouchCollider_Invalid = 5

    }

}
