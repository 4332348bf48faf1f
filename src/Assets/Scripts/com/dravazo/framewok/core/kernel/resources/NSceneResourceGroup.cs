/*
 * Caches the assets loaded while one scene type was current, one node for each path and asset
 * type. The resource manager asks a group for a node; on a miss the group creates an
 * NSceneResourceNode of that type, loads it and appends it to the list. Every frame Update frees
 * and removes the nodes that report DestroyImmediatly, which makes XML nodes live for about one
 * frame.
 */
namespace Assets.Scripts.com.dravazo.framewok.core.kernel.resources
{
    using Assets.Scripts.com.game.scenes.data;
    using Assets.Scripts.com.dravazo.framewok.core.kernel.resources.data;
    using Assets.Scripts.com.dravazo.framewok.utils;
    using System.Collections.Generic;
    using UnityEngine;

    public class NSceneResourceGroup
    {
        #region VARS

        private NEnumScenes mFromSceneType;

        private NResourceManager mResManager;

        private List<INResourceNode> mResourcesNodes;

        #endregion VARS

        public NSceneResourceGroup(NResourceManager resManager, NEnumScenes fromSceneType)
        {
            this.mFromSceneType = fromSceneType;
            this.mResManager = resManager;
            this.mResourcesNodes = new List<INResourceNode>();
        }

        /// <summary>
        /// The cache is matched by path and type, so a path loaded again as the same type returns
        /// the first node loaded for it.
        /// </summary>
        public INResourceNode GetOrLoadResource<T>(string path) where T : Object
        {
            bool loaded = false;
            INResourceNode availableResource = null;

            for (int i = 0, iCount = this.mResourcesNodes.Count; i < iCount; i++)
            {
                INResourceNode node = this.mResourcesNodes[i];

                // Matching needs the node's generic type too, so one path loaded as a TextAsset
                // and as a GameObject produces two separate nodes.
                if (node.Path == path && node is NSceneResourceNode<T>)
                {
                    loaded = true;
                    availableResource = node;
                    break;
                }
            }

            if (loaded == false)
            {
                // The node is cached even if Resources.Load found nothing, so the same path and
                // type is not reloaded while the node stays in the list.
                availableResource = new NSceneResourceNode<T>(this);
                availableResource.Load(path);
                this.mResourcesNodes.Add(availableResource);
            }

            return availableResource;
        }

        /// <summary>
        /// Freed nodes are removed during the scan. For [A, B*, C], removing B at i = 1 shifts C
        /// into slot 1; i-- and iCount-- let the loop check C next instead of skipping it.
        /// </summary>
        public void Update(float dt)
        {
            for (int i = 0, iCount = this.mResourcesNodes.Count; i < iCount; i++)
            {
                INResourceNode node = this.mResourcesNodes[i];

                if (node.DestroyImmediatly == true)
                {
                    node.Free();
                    node = null;

                    this.mResourcesNodes.RemoveAt(i);
                    i--;
                    iCount--;
                }
            }
        }
    }
}
