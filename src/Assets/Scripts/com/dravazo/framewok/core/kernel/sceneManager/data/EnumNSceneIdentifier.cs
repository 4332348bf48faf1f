/*
 * How a scene is identified: not at all, by its name, or by index.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data
{
    public enum EnumNSceneIdentifier
    {

        None, 
        
        ByName, 

        ByIndex
    }

}
