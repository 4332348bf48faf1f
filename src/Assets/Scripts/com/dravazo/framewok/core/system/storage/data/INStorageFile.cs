/*
 * Contract for a storage file whose values are keyed by string ids: open it, write and read plain
 * values or structs, test for or erase one id or all of them, save either directly or with a
 * completion callback, and release it with Free.
 */
using UnityEngine;
using System;
namespace Assets.Scripts.com.dravazo.framewok.core.system.storage.data
{
    public interface INStorageFile
    {

        string FileName { get; }

        bool AlreadyOpened { get; }


        EnumNStorageFileType FileType { get; }

        void OpenFile();

        void Write<T>(string id, T data);

        void WriteStruct<T>(string identifier, T structObject) where T : struct;
        T Read<T>(string id);
        T ReadStruct<T>(string identifier) where T : struct;

        bool HasProperty(string id);
        void EraseData(string id);
        void EraseAllData();
        void SaveFile();
        void SaveFileAsync(Action onFinishSavingDataCallback);
        void Free();

    }

}
