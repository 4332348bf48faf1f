/*
 * Alpha movement states: moving back, moving forth, waiting, or none at all.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.core.math.interpolators
{
    public enum EnumNAlphaMovementState
    {

        BACK,


        FORTH,


        WAIT,


        NONE
    }

}
