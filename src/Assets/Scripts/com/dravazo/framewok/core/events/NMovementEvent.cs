/*
 * Single event a movement raises when it finishes, its only member.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.core.events
{
    public enum NMovementEvent
    {

        END,
    }

}
