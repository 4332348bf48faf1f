/*
 * Storage file formats: a keyed dictionary of values, or a plain stream.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.core.system.storage.data
{
    public enum EnumNStorageFileType
    {

        Dictionary,

        Stream

    }

}
