/*
 * Keeps a list of storage files and fans save, open, erase and free requests out to each file by
 * name or to all files. Synchronous saves run directly. The async variants set a busy flag and run
 * the same save on an NAsyncTask, passing a flag that lets only that task's save through. Their
 * completion callback invokes the caller's callback and clears the flag. While the flag is set,
 * other save requests are silently ignored, not queued.
 */
namespace Assets.Scripts.com.dravazo.framewok.core.system.storage
{
    using Assets.Scripts.com.dravazo.framewok.core.system.storage.data;
    using Assets.Scripts.com.dravazo.framewok.core.system.threading;
    using Assets.Scripts.com.dravazo.framewok.gui_components;
    using Assets.Scripts.com.dravazo.framework.core.kernel;
    using System.Collections.Generic;
    using System;
    using UnityEngine;

    public sealed class NStorageController
    {
        private NAppRuntime mAppRuntime;
        private List<INStorageFile> mStorageFiles;
        private Action mOnFinishSavingDataCallback;
        private bool mSavingDataAsync;

        /// <summary>
        /// Read once, when the static fields of this type are initialised.
        /// </summary>
        internal static string PersistancePath = Application.persistentDataPath;
        internal static string ExtensionFile = ".pxa";
        private static string GeneralFileName = "PXI_GeneralSaveData";

        public NStorageController(NAppRuntime appRuntime)
        {
            mAppRuntime = appRuntime;
            mSavingDataAsync = false;
            mStorageFiles = new List<INStorageFile>();
        }

        /// <summary>
        /// Names are not checked for uniqueness; a second file with the same name is also added,
        /// and later calls that match by name act on both.
        /// </summary>
        internal NStorageFile CreateFile(string fileName)
        {
            NStorageFile file = new NStorageFile(this, fileName);
            mStorageFiles.Add(file);
            return file;
        }


        /// <summary>
        /// Does nothing while mSavingDataAsync is set, except for the async save itself.
        /// </summary>
        internal void SaveFile(string fileName, bool fromAsyncSave = false)
        {
            // Runs when no async save is in progress, or when called by that save's own task.
            if(!mSavingDataAsync || fromAsyncSave)
            {
                int file_count = mStorageFiles.Count;
                for(int i = 0; i < file_count; i++)
                {
                    // Entries that are not NStorageFile become null and are skipped.
                    NStorageFile file = mStorageFiles[i] as NStorageFile;
                    if (file != null && file.FileName == fileName)
                    {
                        file.SaveFile();
                    }
                }
            }
        }

        internal void SaveAllFiles(bool fromAsyncSave = false)
        {
            if(!mSavingDataAsync || fromAsyncSave)
            {
                int file_count = mStorageFiles.Count;
                for(int i = 0; i < file_count; i++)
                {
                    NStorageFile file = mStorageFiles[i] as NStorageFile;
                    if (file != null)
                    {
                        file.SaveFile();
                    }
                }
            }
        }

        internal void SaveFileAsync(string fileName, Action onFinishSavingDataCallback)
        {
            // A request made while another async save is running is dropped, and its callback is
            // never invoked.
            if (!mSavingDataAsync)
            {
                mSavingDataAsync = true;
                mOnFinishSavingDataCallback = onFinishSavingDataCallback;
                NAsyncTask<NStorageController> async = new NAsyncTask<NStorageController>((storageController) =>
                {
                    storageController.SaveFile(fileName, true);
                },
                true,
                this,
                () =>
                {
                    // The callback runs before the busy flag is cleared, so starting another async
                    // save from inside it is ignored.
                    if (mOnFinishSavingDataCallback != null)
                        mOnFinishSavingDataCallback();
                    mOnFinishSavingDataCallback = null;
                    mSavingDataAsync = false;
                });
            }
        }

        internal void SaveAllFilesAsync (Action onFinishSavingDataCallback)
        {
            if (!mSavingDataAsync)
            {
                mSavingDataAsync = true;
                mOnFinishSavingDataCallback = onFinishSavingDataCallback;
                NAsyncTask<NStorageController> async = new NAsyncTask<NStorageController>((storageController) =>
                {
                    storageController.SaveAllFiles(true);
                },
                true,
                this,
                () =>
                {
                    if (mOnFinishSavingDataCallback != null)
                        mOnFinishSavingDataCallback();
                    mOnFinishSavingDataCallback = null;
                    mSavingDataAsync = false;
                });
            }
        }

        /// <summary>
        /// Opens every file with a matching name that is not already open; every entry must be an
        /// NStorageFile here.
        /// </summary>
        internal void OpenFile(string fileName)
        {
            int file_count = mStorageFiles.Count;
            for (int i = 0; i < file_count; i++)
            {
                NStorageFile file = mStorageFiles[i] as NStorageFile;
                if (!file.AlreadyOpened && file.FileName == fileName)
                {
                    file.OpenFile();
                }
            }
        }

        /// <summary>
        /// Erases data in every registered file; like OpenFile, it requires each entry to be an
        /// NStorageFile.
        /// </summary>
        internal void EraseAllSaveData()
        {
            int file_count = mStorageFiles.Count;
            for (int i = 0; i < file_count; i++)
            {
                NStorageFile file = mStorageFiles[i] as NStorageFile;
                file.EraseAllData();
            }
        }

        /// <summary>
        /// Leaves mStorageFiles null, so any later call that reads the list throws.
        /// </summary>
        internal void Free()
        {
            int file_count = mStorageFiles.Count;
            for (int i = 0; i < file_count; i++)
            {
                NStorageFile file = mStorageFiles[i] as NStorageFile;
                if(file != null)
                    file.Free();
                file = null;
            }
            mStorageFiles = null;
        }
    }
}
