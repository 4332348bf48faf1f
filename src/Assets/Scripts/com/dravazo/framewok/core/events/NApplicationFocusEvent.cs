/*
 * Application focus change being reported: none, gained focus, or lost focus.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.core.events
{
    public enum NApplicationFocusEvent
    {

        None, 

        InFocus, 

        FocusOut
    }

}
