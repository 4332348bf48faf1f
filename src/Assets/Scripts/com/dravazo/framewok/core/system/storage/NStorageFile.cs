/*
 * Keeps one named save file's values in memory and writes them to disk on request. OpenFile loads
 * the file's bytes if the file exists and marks it opened. Write, read and erase calls act only on
 * the memory copy, and SaveFile writes that copy's bytes under PersistancePath, creating the
 * directory first. SaveFileAsync passes the file name to the controller, and Free drops the stream
 * and controller, so any later call that reaches the stream throws NullReferenceException.
 */
namespace Assets.Scripts.com.dravazo.framewok.core.system.storage
{
    using Assets.Scripts.com.dravazo.framewok.core.system.storage.data;
    using Assets.Scripts.com.dravazo.framewok.utils;
    using System;
    using System.IO;

    /// <summary>
    /// Values kept in an NStreamFile and saved to PersistancePath/FileName.pxa in its format.
    /// Write and Erase change only the memory copy until SaveFile.
    /// </summary>
    public sealed class NStorageFile : INStorageFile
    {
        private NStorageController mController;
        private string mFileName;
        private bool mAlreadyOpened;
        private NStreamFile mStreamFile;

        public NStorageFile(NStorageController controller, string fileName)
        {
            mController = controller;
            mFileName = fileName;
            mAlreadyOpened = false;
            mStreamFile = new NStreamFile();
        }

        public string FileName { get { return mFileName; } }

        public bool AlreadyOpened { get { return mAlreadyOpened; } }

        public EnumNStorageFileType FileType { get { return EnumNStorageFileType.Stream; } }

        /// <summary>
        /// The name plus the controller's extension, under PersistancePath; it is rebuilt on each
        /// access, so a changed PersistancePath takes effect on the next open or save.
        /// </summary>
        private string FilePath
        {
            get { return Path.Combine(NStorageController.PersistancePath, mFileName + NStorageController.ExtensionFile); }
        }

        /// <summary>
        /// Replaces the memory copy with the file's values; a missing file leaves it empty.
        /// </summary>
        public void OpenFile()
        {
            if (File.Exists(FilePath))
            {
                // The whole file is read at once, and the memory copy, including any unsaved
                // writes, is replaced.
                mStreamFile = new NStreamFile(new MemoryStream(File.ReadAllBytes(FilePath)));
            }
            // Set even when no file existed, so a first run counts as opened with an empty copy.
            mAlreadyOpened = true;
        }

        public void Write<T>(string id, T data)
        {
            mStreamFile.Write<T>(id, data);
        }

        public void WriteStruct<T>(string identifier, T structObject) where T : struct
        {
            mStreamFile.WriteStruct<T>(identifier, structObject);
        }

        public T Read<T>(string id)
        {
            return mStreamFile.Read<T>(id);
        }

        public T ReadStruct<T>(string identifier) where T : struct
        {
            return mStreamFile.ReadStruct<T>(identifier);
        }

        public bool HasProperty(string id)
        {
            return mStreamFile.HasProperty(id);
        }

        public void EraseData(string id)
        {
            mStreamFile.Erase(id);
        }

        public void EraseAllData()
        {
            mStreamFile.Clear();
        }

        public void SaveFile()
        {
            // CreateDirectory does nothing when the folder exists, so the first save on a fresh
            // install still succeeds.
            Directory.CreateDirectory(NStorageController.PersistancePath);
            using (MemoryStream ms = mStreamFile.GetMemoryStream())
            {
                // ToArray copies the whole buffer whatever the stream's position, and the file is
                // overwritten, not appended to.
                File.WriteAllBytes(FilePath, ms.ToArray());
            }
        }

        public void SaveFileAsync(Action onFinishSavingDataCallback)
        {
            // Only the file name is passed; the controller decides what is saved and when the
            // callback runs.
            mController.SaveFileAsync(mFileName, onFinishSavingDataCallback);
        }

        public void Free()
        {
            mStreamFile.Free();
            mStreamFile = null;
            mController = null;
        }
    }
}
