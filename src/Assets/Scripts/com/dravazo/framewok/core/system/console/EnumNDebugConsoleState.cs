/*
 * Debug console visibility: hidden, shown, and the two transitions between them.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.core.system.console
{
    internal enum EnumNDebugConsoleState
    {
        Hide,

        Show,

        Showing,

        Hiding

    }

}
