/*
 * Queue event with a single member, signalling a move to the next queue.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.utils
{
    public enum NEnumQueue
    {

        NextQueue

    }

}
