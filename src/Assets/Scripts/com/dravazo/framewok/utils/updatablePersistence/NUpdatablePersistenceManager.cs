/*
 * Keeps named objects in a dictionary and updates each of them once per Update call. Objects can
 * be added directly, or as NUPOIterative wrappers built around a callback, and they may remove
 * themselves during their own Update. Remove frees an object before dropping it. Identifiers are
 * unique keys, and adding under an existing identifier replaces the stored object.
 */
using Assets.Scripts.com.dravazo.framework.core.kernel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.com.dravazo.framewok.utils.updatablePersistence
{
    public class NUpdatablePersistenceManager
    {
        private NAppRuntime mRuntime;
        private Dictionary<string, INUpdatablePersistenceObject> mDict_PersistenceObject;

        public NUpdatablePersistenceManager(NAppRuntime runtime)
        {
            mRuntime = runtime;
            mDict_PersistenceObject = new Dictionary<string, INUpdatablePersistenceObject>();
        }

        public void Add<T>(String identifier, T persistenceObject) where T : INUpdatablePersistenceObject
        {
            // Forces the Normal type on the added object; types whose Type setter ignores the
            // value keep their own.
            persistenceObject.Type = EnumUpdatablePersistenceObject.Normal;
            mDict_PersistenceObject[identifier] = persistenceObject;
        }
        public void AddIterativeUpdate<V1,V2>(String identifier, V1 variable_1, V2 variable_2, Func<NUPOIterative<V1, V2>, bool> update_iterative_callback)
        {
            NUPOIterative<V1, V2> obj = new NUPOIterative<V1, V2>(identifier, variable_1, variable_2, update_iterative_callback, this);
            mDict_PersistenceObject[identifier] = obj;
        }

        public void Remove(String identifier)
        {
            // The indexer throws KeyNotFoundException for an unknown identifier, so callers check
            // Exists first.
            INUpdatablePersistenceObject obj = mDict_PersistenceObject[identifier];
            if (obj != null)
            {
                obj.Free();
            }
            mDict_PersistenceObject.Remove(identifier);
        }

        public T Get<T>(String identifier) where T : INUpdatablePersistenceObject
        {
            bool exists = Exists(identifier);
            T result = default(T);

            if (exists)
            {
                // The cast throws InvalidCastException if the stored object is not a T; a missing
                // identifier returns default(T), which is null for class types.
                result = (T)mDict_PersistenceObject[identifier];
            }

            return result;
        }

        public Boolean Exists(String identifier)
        {
            return mDict_PersistenceObject.ContainsKey(identifier);
        }

        public void Update(float dt)
        {
            // Walks keys by index; an object that removes itself inside its Update steps the
            // index back, so the next one is not skipped.
            for (int i = 0; i < mDict_PersistenceObject.Keys.Count; i++)
            {
                string identifier = mDict_PersistenceObject.Keys.ElementAt(i);
                INUpdatablePersistenceObject obj = mDict_PersistenceObject[identifier];
                obj.Update(dt);
                if (!mDict_PersistenceObject.ContainsKey(identifier))
                    i--;
            }
        }

        public void Free()
        {
    
        }
    }

}
