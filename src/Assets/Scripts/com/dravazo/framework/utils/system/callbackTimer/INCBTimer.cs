/*
 * Callback timer contract: integer identifier, IsWorking flag, Update advanced by a time step dt,
 * and Free.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framework.utils.system.callbackTimer
{
    public interface INCBTimer
    {

        #region getters & setters

        int Identifier { get; }

        bool IsWorking { get; }

        #endregion

        #region public class functions

        void Update(float dt);

        void Free();

        #endregion

    }

}
