/*
 * Loads sounds, prefabs and XML documents through a cache that is split by scene. Each load reads
 * the current scene type from the runtime's scene manager, finds or creates the
 * NSceneResourceGroup for that type, and asks the group for a node by path and asset type. LoadXml
 * first trims the path into the form Resources.Load expects, then parses the TextAsset's bytes
 * into an XmlDocument. Update must be called every frame so each group can release nodes flagged
 * for immediate freeing.
 */
namespace Assets.Scripts.com.dravazo.framewok.core.kernel.resources
{
    using Assets.Scripts.com.game.scenes.data;
    using Assets.Scripts.com.dravazo.framewok.core;
    using Assets.Scripts.com.dravazo.framewok.core.kernel.resources.data;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using UnityEngine;
    using Assets.Scripts.com.dravazo.framework.core.kernel;

    public class NResourceManager
    {
        #region CONSTANTS

        internal const string WWW_File = "file://";

        internal const string ParentDirectory = "/Resources";

        #endregion CONSTANTS

        #region VARS

        private NAppRuntime mAppRuntime;

        private Dictionary<NEnumScenes, NSceneResourceGroup> mResourceGroups;

        #endregion VARS

        public NResourceManager(NAppRuntime appRuntime)
        {
            this.mAppRuntime = appRuntime;
            this.mResourceGroups = new Dictionary<NEnumScenes, NSceneResourceGroup>();
        }

        /// <summary>
        /// Requires the scene manager to have a current scene. This class only adds groups and
        /// never removes one, so each scene type keeps a single group for the life of the manager.
        /// </summary>
        private NSceneResourceGroup GetOrCreateResourceGroup()
        {
            NSceneResourceGroup resourceGroup = null;
            NEnumScenes sceneType = this.mAppRuntime.SceneManager.CurrentScene.SceneType;

            bool contains = this.mResourceGroups.ContainsKey(sceneType);

            if (contains == true)
            {
                resourceGroup = this.mResourceGroups[sceneType];
            }
            else
            {
                resourceGroup = new NSceneResourceGroup(this, sceneType);
                this.mResourceGroups[sceneType] = resourceGroup;
            }

            return resourceGroup;
        }

        public AudioClip LoadSound(string path)
        {
            NSceneResourceGroup resourceGroup = this.GetOrCreateResourceGroup();
            // The group returns its cached node when the same path was loaded as an AudioClip
            // before; the result is null when the asset was not found or is not an AudioClip.
            INResourceNode node = resourceGroup.GetOrLoadResource<AudioClip>(path);

            return node.ResourceObject as AudioClip;
        }

        public GameObject LoadPreFab(string path)
        {
            NSceneResourceGroup resourceGroup = this.GetOrCreateResourceGroup();
            INResourceNode node = resourceGroup.GetOrLoadResource<GameObject>(path);

            return node.ResourceObject as GameObject;
        }

        public XmlDocument LoadXml(string path)
        {
            NSceneResourceGroup resourceGroup = this.GetOrCreateResourceGroup();
            XmlDocument document = null;

            try
            {
                document = new XmlDocument();
                // With no resolver the parser does not fetch external DTDs or entities referenced
                // by the document.
                document.XmlResolver = null;

                // Drops a leading slash and a four-character extension, e.g. "/Data/levels.xml"
                // (length 16) becomes Substring(1, 11) = "Data/levels". Only a dot at length-4
                // counts, so other extension lengths are kept; an empty path throws here and goes
                // to the catch.
                bool hasPart1 = path[0] == '/';
                bool hasPart2 = path[path.Length - 4] == '.';

                if (hasPart1 && hasPart2)
                {
                    path = path.Substring(1, path.Length - 5);
                }
                else if (hasPart1)
                {
                    path = path.Substring(1);
                }
                else if (hasPart2)
                {
                    path = path.Substring(0, path.Length - 4);
                }

                // XML nodes are flagged for immediate freeing, so the next Update unloads this
                // TextAsset and a later call loads it again.
                INResourceNode node = resourceGroup.GetOrLoadResource<TextAsset>(path);

                MemoryStream stream = new MemoryStream((node.ResourceObject as TextAsset).bytes);

                document.Load(stream);
                stream.Close();
                stream.Dispose();
                stream = null;
            }
            catch (System.Exception e)
            {
                // Only the stack trace is logged. The caller still gets a document object, so a
                // failed load or parse does not show up as null.
                WrapperReference.LogError(new object[] { e.StackTrace });
            }

            return document;
        }

        public void Update(float dt)
        {
            // Forwards the frame to every scene group, including groups of scenes that are no
            // longer current.
            for (int i = 0; i < this.mResourceGroups.Keys.Count; i++)
            {
                NEnumScenes key = this.mResourceGroups.Keys.ElementAt(i);
                NSceneResourceGroup resourceGroup = this.mResourceGroups[key];

                resourceGroup.Update(dt);
            }
        }
    }
}
