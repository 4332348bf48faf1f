/*
 * Runs a loader scene that covers a scene change with a black mask. Initialize finds the mask's
 * SpriteRenderer. Update then raises its alpha until the mask is opaque and calls
 * NowLoadNextScene. OnLoadedScene starts an interval of WaitTime; when the interval ends, the
 * state switches to FadeOut. Update then lowers the alpha to zero and calls NowDestroyLoaderScene.
 */
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framework.utils;
using Assets.Scripts.com.dravazo.framework.utils.system.callbackTimer;
using Assets.Scripts.com.dravazo.framewok.core.events;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
using Assets.Scripts.com.dravazo.framewok.utils;
using UnityEngine;

namespace Assets.Scripts.com.game.scenes
{   
    public class NScene_Transition : NBaseLoaderScene
    {
        /// <summary>
        /// Passed to the NInterval constructor as its length; NInterval.Update receives dt each
        /// frame.
        /// </summary>
        private const int WaitTime = 2500;

        /// <summary>
        /// Selects what Update does each frame: FadeIn raises alpha, FadeOut lowers it, None leaves
        /// it unchanged.
        /// </summary>
        private EnumNLoaderState mCurrentState;

        private GameObject mGOP_Parent;
        private GameObject mGOP_BlackMask;
        private SpriteRenderer mGOP_BlackMask_SR;

        private NInterval<bool> mITime;

        public NScene_Transition() {}

        public override void Initialize()
        {
            base.Initialize();

            mCurrentState = EnumNLoaderState.FadeIn;
            mGOP_Parent = GameObject.Find("GOP_Parent_Loader");

            // The mask must be a child named spBlackMask_Loader under GOP_Parent_Loader, because
            // Update reads its SpriteRenderer every frame.
            mGOP_BlackMask = NUnityUtils.GetChildFromParent(mGOP_Parent, "spBlackMask_Loader");
            mGOP_BlackMask_SR = mGOP_BlackMask.GetComponent<SpriteRenderer>();
        }

        public override void OnLoadedScene(NBaseScene baseScene, dtNScene sceneData)
        {
            base.OnLoadedScene(baseScene, sceneData);
            
            // Lanzar el intervalo.
            mITime = new NInterval<bool>(WaitTime);
            mITime.AddEventListener(NIntervalEvent.END_INTERVAL,
                delegate(NIntervalEvent iEvent, bool argument)
                {
                    // Freeing the interval and setting the field to null makes Update stop ticking
                    // it.
                    if (mITime != null) mITime.Free();
                    mITime = null;
                    
                    mCurrentState = EnumNLoaderState.FadeOut;
                }
            );
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            if (mITime != null) mITime.Update(dt);
            
            Color current = mGOP_BlackMask_SR.color;
            // The alpha step is fixed per call and not scaled by dt, so the fade speed depends on
            // the frame rate; going from 0 to 1 takes 50 calls.
            switch (mCurrentState)
            {
                case EnumNLoaderState.FadeIn:
                    current.a += 0.02f;
                    if (current.a >= 1f)
                    {
                        current.a = 1f;
                        // The state is set to None before NowLoadNextScene so that the load is
                        // triggered only once.
                        mCurrentState = EnumNLoaderState.None;
                        
                        NowLoadNextScene();
                    }
                break;

                case EnumNLoaderState.FadeOut:
                    current.a -= 0.02f;
                    if (current.a <= 0f)
                    {
                        current.a = 0f;
                        // As with FadeIn, setting None first means the loader is destroyed only
                        // once.
                        mCurrentState = EnumNLoaderState.None;
                        
                        NowDestroyLoaderScene();
                    }
                break;
            }
            // The colour is written back in every state, including None.
            mGOP_BlackMask_SR.color = current;
        }

        public override void Free()
        {
            base.Free();
            mGOP_Parent = null;
            mGOP_BlackMask = null;
            mGOP_BlackMask_SR = null;
        }
    }
}
