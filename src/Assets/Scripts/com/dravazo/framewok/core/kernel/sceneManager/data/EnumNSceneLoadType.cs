/*
 * Scene load mode used when loading a scene: normal or additive.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data
{
    public enum EnumNSceneLoadType
    {

        Normal, 

        Additive
    }

}
