/*
 * Kind of updatable persistence object: either a normal one or an iterative one.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.utils.updatablePersistence
{
    public enum EnumUpdatablePersistenceObject
    {

        Normal,

        Iterative
    }

}
