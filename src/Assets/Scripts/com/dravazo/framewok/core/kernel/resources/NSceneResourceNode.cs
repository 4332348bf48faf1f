/*
 * Holds one asset loaded through Unity's Resources API, together with its path and file name. The
 * constructor maps the generic type to a resource kind, covering TextAsset, GameObject, AudioClip
 * and Material. Load stores the path and loads the asset with the matching type. Free unloads it
 * again. The kind also drives the group's cleanup, because XML nodes set DestroyImmediatly on load
 * and the owning NSceneResourceGroup frees such nodes on its next Update.
 */
namespace Assets.Scripts.com.dravazo.framewok.core.kernel.resources
{
    using Assets.Scripts.com.dravazo.framewok.core.kernel.resources.data;
    using Assets.Scripts.com.dravazo.framewok.utils;
    using System;
    using UnityEngine;

    public class NSceneResourceNode<T> : INResourceNode where T : UnityEngine.Object
    {
        #region DECLARATIONS

        /// <summary>
        /// typeof(T) is compared against these cached Type objects in the constructor, and they are
        /// passed to Resources.Load as the requested type.
        /// </summary>
        private static Type TP_TextAsset = typeof(TextAsset);
        private static Type TP_GameObject = typeof(GameObject);
        private static Type TP_AudioClip = typeof(AudioClip);
        private static Type TP_Material = typeof(Material);

        #endregion DECLARATIONS

        #region VARS

        /// <summary>
        /// Set only for XML nodes in Load; the owning group frees and drops any node that reports
        /// true.
        /// </summary>
        private bool mDestroyImmediatly;

        /// <summary>
        /// This class initializes it to false and never changes it.
        /// </summary>
        private bool mDontDestroyOnLoad;

        private string mFileName;

        private string mPath;

        private T mResourceObject;

        private EnumNResource mResourceType;

        private NSceneResourceGroup mParentGroup;

        #endregion VARS

        /// <summary>
        /// Internal, so nodes are created by NSceneResourceGroup, which passes itself as the
        /// parent.
        /// </summary>
        internal NSceneResourceNode(NSceneResourceGroup parent)
        {
            this.mParentGroup = parent;
            this.mDestroyImmediatly = false;
            this.mDontDestroyOnLoad = false;

            Type type = typeof(T);

            // For a type other than these four, the resource type keeps its default value.
            if (type == TP_TextAsset)
            {
                this.mResourceType = EnumNResource.XML;
            }
            else if (type == TP_GameObject)
            {
                this.mResourceType = EnumNResource.PreFab;
            }
            else if (type == TP_AudioClip)
            {
                this.mResourceType = EnumNResource.AudioClip;
            }
            else if (type == TP_Material)
            {
                this.mResourceType = EnumNResource.Material;
            }
        }

        public bool DestroyImmediatly
        {
            get { return this.mDestroyImmediatly; }
        }

        public bool DontDestroyOnLoad
        {
            get { return this.mDontDestroyOnLoad; }
        }

        public string FileName
        {
            get { return this.mFileName; }
        }

        public string Path
        {
            get { return this.mPath; }
        }

        public UnityEngine.Object ResourceObject
        {
            get { return this.mResourceObject; }
        }

        public EnumNResource ResourceType
        {
            get { return this.mResourceType; }
        }

        public NSceneResourceGroup Parent
        {
            get { return this.mParentGroup; }
        }

        /// <summary>
        /// Path and file name are stored before loading, so they are set even when the asset is
        /// missing.
        /// </summary>
        public void Load(string path)
        {
            this.mPath = path;
            NCommon.RetrieveFilenameFromPath(path, out this.mFileName);

            // A kind with no case here, such as the default left for an unmapped type, loads
            // nothing and the resource stays null.
            switch (this.mResourceType)
            {
                case EnumNResource.XML:
                    {
                        // The flag is set before loading, so an XML node is freed on the next
                        // group update whether or not the asset was found.
                        this.mDestroyImmediatly = true;

                        // Resources.Load expects a path relative to a Resources folder without
                        // extension and returns null when nothing matches; the "as" cast keeps
                        // that null.
                        this.mResourceObject = NCommon.CastGenericTypeToAStrongType<T>(Resources.Load(path, TP_TextAsset) as TextAsset);
                    }
                    break;

                case EnumNResource.PreFab:
                    {
                        this.mResourceObject = NCommon.CastGenericTypeToAStrongType<T>(Resources.Load(path, TP_GameObject) as GameObject);
                    }
                    break;

                case EnumNResource.AudioClip:
                    {
                        this.mResourceObject = NCommon.CastGenericTypeToAStrongType<T>(Resources.Load(path, TP_AudioClip) as AudioClip);
                    }
                    break;

                case EnumNResource.Material:
                    {
                        this.mResourceObject = NCommon.CastGenericTypeToAStrongType<T>(Resources.Load(path, TP_Material) as Material);
                    }
                    break;
            }
        }

        public void Free()
        {
            // Resources.UnloadAsset does not accept GameObjects, so a prefab node only drops its
            // reference and Resources.UnloadUnusedAssets releases the prefab.
            if (this.mResourceType != EnumNResource.PreFab)
                Resources.UnloadAsset(this.mResourceObject);
            // Clearing the reference lets ResourceObject report null after freeing for every
            // resource kind.
            this.mResourceObject = null;
        }
    }
}
