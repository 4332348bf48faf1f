/*
 * Kinds of resource a node can hold: XML, prefab, material or audio clip.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.core.kernel.resources.data
{
    public enum EnumNResource
    {

        XML,

        PreFab,

        Material,

        AudioClip
    }

}
