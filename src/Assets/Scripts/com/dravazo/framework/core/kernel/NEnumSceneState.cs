/*
 * Kernel scene states: initialising, or the scene has just been changed.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framework.core.kernel
{
    public enum NEnumSceneState
    {

        Init, 

        ChangedScene
    }

}
