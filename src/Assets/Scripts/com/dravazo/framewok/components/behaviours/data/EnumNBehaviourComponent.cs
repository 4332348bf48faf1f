/*
 * Marks whether a behaviour component event is its start or its end.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.components.behaviours.data
{
    public enum EnumNBehaviourComponent
    {

        Start,

        End
    }

}
