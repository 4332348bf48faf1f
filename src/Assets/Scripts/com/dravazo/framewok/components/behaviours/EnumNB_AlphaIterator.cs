/*
 * States of an alpha-iterating behaviour: rising, falling, waiting, and an initial wait.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.components.behaviours
{
    public enum EnumNB_AlphaIterator
    {
        BEV_UP,

        BEV_DOWN,

        BEV_WAIT,

        BEV_INITIAL_WAIT
    }

}
