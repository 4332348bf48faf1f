/*
 * Touch location states: none, invalid, moved, stationary, pressed and released, in that order.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framework.core.input.touch
{
    public enum NTouchLocationState
    {

        None,

        Invalid, 
        
        Moved, 

        Stationary, 
        
        Pressed, 

        Released
    }

}
