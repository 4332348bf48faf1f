/*
 * A string-keyed bag of values of any type, filled by Write and read back by key or by position.
 * Parse builds one from a "key:value;..." string through NCommon.GetParameters. Values are stored
 * boxed, so a read must either name the exact stored type or go through ReadAndForceCast, which
 * converts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.com.dravazo.framewok.core;

namespace Assets.Scripts.com.dravazo.framewok.utils
{
    public class NDynamicObject
    {
        private static Type TP_Int = typeof(int);
        private static Type TP_Float = typeof(float);

        private Dictionary<string, object> mProperties;

        public NDynamicObject()
        {
            mProperties = new Dictionary<string, object>();
        }

        public int PropertyCount
        {
            get { return mProperties.Count; }
        }

        public bool HasProperty(string identifier)
        {
            return mProperties.ContainsKey(identifier);
        }

        public void Write<T>(string identifier, T data)
        {
            if (!HasProperty(identifier))
            {
                mProperties.Add(identifier, data);
            }
            else
            {
                mProperties[identifier] = data;
            }
        }

        public void WriteStruct<T>(string identifier, T structObject)
            where T : struct
        {
            if (!HasProperty(identifier))
            {
                mProperties.Add(identifier, structObject);
            }
            else
            {
                mProperties[identifier] = structObject;
            }
        }

        public object Read(int fromIndex)
        {
            // Position follows the dictionary's key enumeration, and ElementAt walks the keys from
            // the start on every call.
            object data = mProperties[mProperties.Keys.ElementAt(fromIndex)];
            
            return data;
        }

        public T Read<T>(string identifier)
        {
            // Unboxing needs the exact stored type: a float stored by GetParameters and read as
            // int throws InvalidCastException. A missing key throws KeyNotFoundException.
            T data = (T)mProperties[identifier];

            return data;
        }

        public T ReadAndForceCast<T>(string identifier)
        {
            T data = NCommon.CastGenericTypeToAStrongType<T>(mProperties[identifier]);

            return data;
        }

        public T ReadStruct<T>(string identifier)
            where T : struct
        {
            T result = default(T);

            // Unlike Read, a missing key gives default(T) instead of throwing.
            if (HasProperty(identifier))
            {
                result = (T)mProperties[identifier];
            }

            return result;
        }

        public void Free()
        {
            mProperties.Clear();
            // After Free the dictionary is gone, so any later call on this object throws
            // NullReferenceException.
            mProperties = null;
        }

        public static NDynamicObject Parse(string parameters)
        {
            return NCommon.GetParameters(parameters);
        }
    }
}
