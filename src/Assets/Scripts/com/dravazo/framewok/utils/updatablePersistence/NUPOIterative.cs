/*
 * Holds two typed values and hands itself to a callback on every Update, so the callback can read
 * and rewrite Variable_1 and Variable_2 between calls. A true return from the callback removes the
 * object from its manager under its identifier. That removal calls Free, which drops the callback
 * and the manager reference.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.com.dravazo.framewok.utils.updatablePersistence
{
    public class NUPOIterative<V1,V2>: INIterativeUpdatablePersistenceObject<V1,V2>
    {
        private V1 mVariable_1;
        private V2 mVariable_2;
        
        private Func<NUPOIterative<V1, V2>, bool> mUpdateIterativeCallback;
        
        private String mIdentifier;
        
        private NUpdatablePersistenceManager mParent;

        public NUPOIterative(String identifier, V1 variable_1, V2 variable_2, Func<NUPOIterative<V1,V2>,bool> update_iterative_callback,NUpdatablePersistenceManager parent)
        {
            mIdentifier = identifier;
            mVariable_1 = variable_1;
            mVariable_2 = variable_2;
            mUpdateIterativeCallback = update_iterative_callback;
            mParent = parent;
        }


        public V1 Variable_1
        {
            get { return mVariable_1; }
            set { mVariable_1 = value; }
        }
        public V2 Variable_2
        {
            get { return mVariable_2; }
            set { mVariable_2 = value; }
        }

        public EnumUpdatablePersistenceObject Type
        {
            get { return EnumUpdatablePersistenceObject.Iterative; }
            // Assignments are discarded, so the object still reports Iterative after
            // NUpdatablePersistenceManager.Add sets Normal.
            set { }
        }
        public string Identifier
        {
            get { return mIdentifier; }
        }

        public void Update(float dt)
        {
           bool deleteSelf = mUpdateIterativeCallback(this);
           if (deleteSelf)
           {
               // Remove calls Free on this object, so mParent is null once this call returns.
               mParent.Remove(mIdentifier);
           }
        }

        public void Free()
        {
            mParent = null;
            mUpdateIterativeCallback = null;
        }
    }
}
