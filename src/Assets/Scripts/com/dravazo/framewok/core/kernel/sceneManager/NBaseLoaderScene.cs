/*
 * A scene shown while another scene loads. When its Unity scene is attached it is renamed with a
 * "_Loader" suffix and marked to survive scene loads. Initialize puts its first camera above every
 * existing camera and moves all of its objects onto the one layer that camera renders.
 * OnLoadedScene raises the camera again after a new scene arrives. Subclasses call
 * NowLoadNextScene and NowDestroyLoaderScene to set the public flags that other code reads, and
 * Free destroys the persistent object.
 */
namespace Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager
{
    using Assets.Scripts.com.game.scenes.data;
    using Assets.Scripts.com.dravazo.framewok.components.scene;
    using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
    using Assets.Scripts.com.dravazo.framewok.utils;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class NBaseLoaderScene : NBaseScene
    {
        #region CONSTANTS

        public const string DefaultLayerMask = "TransparentFX";

        /// <summary>
        /// Added to the highest camera depth, e.g. a top camera at depth 5 puts the loader camera
        /// at 5.01.
        /// </summary>
        protected const float CameraDepthOffset = 0.01f;

        #endregion CONSTANTS

        #region VARS

        private bool mDestroyLoaderScene;

        private bool mCanLoadNextScene;

        /// <summary>
        /// Protected and copied from the constant, so a subclass can change it before Initialize or
        /// OnLoadedScene uses it.
        /// </summary>
        protected float mCameraDepthOffset;

        protected Camera mLoaderCamera;

        #endregion VARS

        public NBaseLoaderScene()
        {
            this.mDestroyLoaderScene = false;
            this.mCanLoadNextScene = false;
            this.mCameraDepthOffset = CameraDepthOffset;
        }

        public bool DestroyLoaderScene
        {
            get { return this.mDestroyLoaderScene; }
        }

        public bool CanLoadNextScene
        {
            get { return this.mCanLoadNextScene; }
        }

        public override void Initialize()
        {
            base.Initialize();

            float maxDepthFromCameras = NUnityUtils.GetMaxDepthFromCameras();
            List<GameObject> cameras = NUnityUtils.GetChildsFromParentWithComponents(this.mUnityScene.gameObject, new Type[] { typeof(Camera) });

            // Assumes the scene holds at least one camera and takes the first one found.
            this.mLoaderCamera = cameras[0].GetComponent<Camera>();
            this.mLoaderCamera.depth = maxDepthFromCameras + this.mCameraDepthOffset;

            this.mLoaderCamera.cullingMask = 0;
            // The loader camera renders only the TransparentFX layer, which keeps the objects of
            // other scenes out of its view.
            this.mLoaderCamera.cullingMask = 1 << LayerMask.NameToLayer(DefaultLayerMask);

            List<GameObject> gameObjects = NUnityUtils.GetGameObjectsAndChildsFromParent(this.mUnityScene.gameObject);

            for (int i = 0; i < gameObjects.Count; i++)
            {
                // Each object is moved to the layer the loader camera renders, whatever layer
                // it was on.
                gameObjects[i].layer = LayerMask.NameToLayer(DefaultLayerMask);
            }
        }

        internal override void SetUnityScene(NUnityScene scene, NEnumScenes sceneType)
        {
            base.SetUnityScene(scene, sceneType);

            // The suffix tells the loader's object apart from the scene it covers.
            this.mUnityScene.name += "_Loader";

            // Keeps the loader alive across the scene load it covers; Free destroys it explicitly.
            UnityEngine.Object.DontDestroyOnLoad(this.mUnityScene);
        }

        /// <summary>
        /// Both flags are only ever set true in this class, nothing here resets them.
        /// </summary>
        protected virtual void NowDestroyLoaderScene()
        {
            this.mDestroyLoaderScene = true;
        }

        protected virtual void NowLoadNextScene()
        {
            this.mCanLoadNextScene = true;
        }

        /// <summary>
        /// A newly loaded scene can bring cameras at higher depths, so the loader camera is lifted
        /// above them again.
        /// </summary>
        public virtual void OnLoadedScene(NBaseScene baseScene, dtNScene sceneData)
        {
            float maxDepthFromCameras = NUnityUtils.GetMaxDepthFromCameras();
            List<GameObject> cameras = NUnityUtils.GetChildsFromParentWithComponents(this.mUnityScene.gameObject, new Type[] { typeof(Camera) });

            cameras[0].GetComponent<Camera>().depth = maxDepthFromCameras + this.mCameraDepthOffset;
        }

        public override void Free()
        {
            base.Free();

            // Needed because DontDestroyOnLoad stops scene changes from removing this object.
            UnityEngine.GameObject.Destroy(this.mUnityScene.gameObject);
        }
    }
}
