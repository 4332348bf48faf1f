/*
 * Application pause change being reported: none, paused, or resumed playing.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.core.events
{
    public enum NApplicationPauseEvent
    {

        None, 

        InPause, 

        Playing
    }

}
