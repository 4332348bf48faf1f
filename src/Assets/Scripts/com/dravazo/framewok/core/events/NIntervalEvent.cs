/*
 * Events an interval raises: end of one loop, or end of the whole interval.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.core.events
{
    public enum NIntervalEvent
    {

        END_LOOP,

        END_INTERVAL
    }

}
