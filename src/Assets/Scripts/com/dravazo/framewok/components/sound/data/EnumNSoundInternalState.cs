/*
 * Flags for a sound's internal state; each member is a distinct bit, so several can combine.
 */
using UnityEngine;
using System;

namespace Assets.Scripts.com.dravazo.framewok.components.sound.data
{
    [Flags]
    internal enum EnumNSoundInternalState
    {

        Wait = 1,

        Normal = 2,

        ReproductableList = 4, 

        FadeOut = 8,


        FadeIn = 16
    }

}
