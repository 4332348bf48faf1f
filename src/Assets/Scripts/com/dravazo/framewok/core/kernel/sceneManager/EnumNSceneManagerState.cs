/*
 * Scene manager states, marked as flags, covering scene changes, level loading, loader loading and
 * whether a loader scene exists.
 */
using UnityEngine;
using System;

namespace Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager
{
    [Flags]
    public enum EnumNSceneManagerState
    {

        None = 0,
        
        OnChangedAppScene = 1,

        OnLevelLoading = 2,

        OnCurrentLevelLoading = 3,

        OnLevelLoaderLoading = 4,

        HasLoaderScene = 5

    }

}
