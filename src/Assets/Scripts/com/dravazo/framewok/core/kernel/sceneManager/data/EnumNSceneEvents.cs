/*
 * Scene change events: one raised before the scene changes, one after it.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data
{
    public enum EnumNSceneEvents
    {

        OnPreChangedScene,
        
        OnChangedScene

    }

}
