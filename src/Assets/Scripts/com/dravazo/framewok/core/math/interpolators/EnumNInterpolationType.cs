/*
 * Easing curve choices: ease in, ease out, and the two combined orders.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.core.math.interpolators
{
    public enum EnumNInterpolationType
    {

        EASE_IN, 
        
        EASE_OUT, 

        EASE_IN_OUT,

        EASE_OUT_IN
    }

}
