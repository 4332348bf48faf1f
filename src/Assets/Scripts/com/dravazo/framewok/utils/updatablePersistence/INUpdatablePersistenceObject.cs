/*
 * Persistence object contract: read-only identifier, settable type, Update taking a time step dt,
 * and Free.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.utils.updatablePersistence
{
    public interface INUpdatablePersistenceObject
    {

        string Identifier { get;  }

        EnumUpdatablePersistenceObject Type { get; set; }
       
        void Update(float dt);

        void Free();

    }

}
