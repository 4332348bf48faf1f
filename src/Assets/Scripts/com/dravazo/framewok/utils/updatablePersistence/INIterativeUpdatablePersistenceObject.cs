/*
 * Iterative persistence object contract that adds two read-write variables of caller-chosen types
 * T1 and T2.
 */
using UnityEngine;
namespace Assets.Scripts.com.dravazo.framewok.utils.updatablePersistence
{
    public interface INIterativeUpdatablePersistenceObject<T1, T2> : INUpdatablePersistenceObject
    {

        #region getters & setters

        T1 Variable_1 { get; set; }

        T2 Variable_2 { get; set; }

        #endregion
    }

}
