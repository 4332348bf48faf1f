using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.com.dravazo.framework.core.kernel.sound;
using Assets.Scripts.com.dravazo.framework.utils.system.callbackTimer;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.dravazo.framewok.components.sound.data;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
using System;

namespace Assets.Scripts.com.dravazo.framewok.components.sound
{
    /// <summary>
    /// The main object to manage audio in the scene. It has a pool of audios that responds
    /// to audio requests. The more petition of audio reproduction, the more there will be,
    /// available floting points (AudioSouces) to reproduce sound.
    /// </summary>
    public class NSoundManager : MonoBehaviour
    {
        public const float DefaultVolume = 1.0f;
        public const float DefaultPitch = 1.0f;
        public const float DefaultPanStereo = 0.0f;

        // Parent.
        private NMainSoundManager mMainSoundManager;
        
        // List of managed audios.
        private List<NSoundInstance> mSoundManagedNodes;                                                               
        
        // Unique ID of the class.
        private int mUniqueId;                                                                                          
        
        // If true, wait one update to remove itself in the main NSoundManager.cs list (of this class instances).
        private bool mEarlyBuild_WaitUpdate;                                                                            
        
        // If true, the class is totally constructed.
        private bool mFully_Instantiated;                                                                               
        
        // Is true when the instance of this object wants to survive between scenes.
        private bool mIsTransferable;                                                                                   
        
        // Category where you is stored.
        private string mTransferableTag;                                                                                
        
        // Stores and retrieves the state of the volume category.
        private Dictionary<string, float> mVolumeCategory_SoundState;                                                 

        #region Editor Variables
        [Range(0.0f, 1.0f)]
        public float Volume = DefaultVolume;
        [Range(-3.0f, 3.0f)]
        public float Pitch = DefaultPitch;
        [Range(-1.0f, 1.0f)]
        public float PanStereo = DefaultPanStereo;
        #endregion

        internal bool IsTransferable
        {
            get
            {
                return mIsTransferable;
            }
        }

        internal string TransferableTag
        {
            get
            {
                return mTransferableTag;
            }
        }

        internal List<NSoundInstance> SoundManagedNodes
        {
            get
            {
                return mSoundManagedNodes;
            }
            set
            {
                mSoundManagedNodes = value;
            }
        }

        internal int UniqueId
        {
            get
            {
                return mUniqueId;
            }
            set
            {
                mUniqueId = value;
            }
        }

        #region Unity_Methods
        
        /// <summary>
        /// Initialization.
        /// </summary>
        void Awake()
        {
            mFully_Instantiated = false;
            // Registration with the main sound manager is put off until Update, because the
            // runtime may not have a main sound manager yet during Awake.
            mEarlyBuild_WaitUpdate = true;
            mIsTransferable = false;
            mSoundManagedNodes = new List<NSoundInstance>();
            // Categories with no entry here count as volume 1.0, as GetVolumeCategoryState shows.
            mVolumeCategory_SoundState = new Dictionary<string, float>();
        }

        /// <summary>
        /// Callback of the class NMainSoundManager to manage scene events and the lives of the instances of this class.
        /// </summary>
        /// <param name="sceneEvent"></param>
        /// <param name="scene"></param>
        internal void OnSceneEvent(EnumNSceneEvents sceneEvent, NBaseScene scene)
        {
            switch (sceneEvent)
            {
                case EnumNSceneEvents.OnPreChangedScene:
                    // Unparented before a scene change so this object is not destroyed with the
                    // old scene root.
                    NUnityUtils.SetGameobjectParent(null, this.gameObject);
                    break;

                case EnumNSceneEvents.OnChangedScene:
                    // Reparented under the new scene root once the change is done.
                    NUnityUtils.SetGameobjectParent(scene.UnityScene.gameObject, this.gameObject);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Method used to transfer an instance of this class between different scenes, and give a tag to identify it.
        /// </summary>
        /// <param name="tag"></param>
        internal void TransferableWithTagsWhenDestroid(string tag)
        {
            mTransferableTag = tag;
            mIsTransferable = true;
            // Only the transfer flag and tag are kept here; the main sound manager decides what to
            // do with tagged instances.
            UnityEngine.Object.DontDestroyOnLoad(this);
        }

        /// <summary>
        /// Sets the volume of all managed audios by this manager.
        /// </summary>
        /// <param name="category"></param>
        /// <param name="volume"></param>
        public void SetVolumeCategoryState(string category, float volume)
        {
            bool executeUpdate = false;

            // Instances are only touched on a new category or a changed value, so setting the same
            // volume again costs nothing.
            if (mVolumeCategory_SoundState.ContainsKey(category))
            {
                float value = mVolumeCategory_SoundState[category];
                if (value != volume)
                {
                    executeUpdate = true;
                }
            }
            else
            {
                executeUpdate = true;
            }

            // Stored even when unchanged, so later plays in this category pick it up through
            // GetVolumeCategoryState.
            mVolumeCategory_SoundState[category] = volume;

            if (executeUpdate)
            {
                for (int m = 0; m < mSoundManagedNodes.Count; ++m)
                {
                    NSoundInstance audioNode = mSoundManagedNodes[m];
                    // Available instances are idle pool slots; their category is stale and gets
                    // reset on the next Play.
                    if (!audioNode.IsAvailable)
                    {
                        if (audioNode.Category == category)
                        {
                            audioNode.SetUpdateVolumeCategory(volume);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the volume of all managed audios by this manager.
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public float GetVolumeCategoryState(string category)
        {
            // A category never set plays at full volume.
            float volume = 1.0f;
            if (mVolumeCategory_SoundState.ContainsKey(category))
            {
                volume = mVolumeCategory_SoundState[category];
            }
            return volume;
        }
        
        /// <summary>
        /// Returns an available NSoundManaged.cs object. If there are no available, then one is created
        /// </summary>
        /// <returns></returns>
        private NSoundInstance GetSoundAvailableOrCreateNew()
        {
            NSoundInstance result = null;
            bool foundSoundAvailableObj = false;

            // The first free slot found is reused, so the pool only grows when every instance is
            // busy.
            for (int m = 0; m < mSoundManagedNodes.Count; ++m)
            {
                NSoundInstance audioNode = mSoundManagedNodes[m];
                if (audioNode != null)
                {
                    if (audioNode.IsAvailable)
                    {
                        foundSoundAvailableObj = true;
                        result = audioNode;
                        break;
                    }
                }
            }

            if (!foundSoundAvailableObj)
            {
                // New instances add one AudioSource to this GameObject and are never removed while
                // the manager lives, so the pool size is the most sounds ever playing at once.
                result = NSoundInstance.Create(this);
                mSoundManagedNodes.Add(result);
            }

            return result;
        }

        /// <summary>
        /// Callback to manage when the play audio is finished.
        /// </summary>
        /// <param name="node"></param>
        internal void OnFinishedSoundManagedNode(NSoundInstance node)
        {
        }

        #region Play_State
        /// <summary>
        /// Play audio with non-special properties.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public NSoundInstance PlaySound(string path)
        {
            return PlaySound(path, string.Empty, false, DefaultVolume, false, NSoundInstance.NoFadeIn);
        }

        /// <summary>
        /// Play audio with non-special properties, except loop.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="isLoop"></param>
        /// <returns></returns>
        public NSoundInstance PlaySound(string path, bool isLoop)
        {
            return PlaySound(path, string.Empty, isLoop, DefaultVolume, false, NSoundInstance.NoFadeIn);
        }
 
        /// <summary>
        /// Play audio with non-special properties, except loop and volume.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="isLoop"></param>
        /// <param name="volume"></param>
        /// <returns></returns>
        public NSoundInstance PlaySound(string path, bool isLoop, float volume)
        {            
            return PlaySound(path, isLoop, volume, false, NSoundInstance.NoFadeIn);
        }

        /// <summary>
        /// Play audio with non-special properties, except loop, volume and singleton
        /// </summary>
        /// <param name="path"></param>
        /// <param name="isLoop"></param>
        /// <param name="volume"></param>
        /// <param name="isSingleton"></param>
        /// <returns></returns>
        public NSoundInstance PlaySound(string path, bool isLoop, float volume, bool isSingleton)
        {
            return PlaySound(path, string.Empty, isLoop, volume, isSingleton, NSoundInstance.NoFadeIn);
        }

        /// <summary>
        /// Play audio with non-special properties, except loop, volume, singleton and fade.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="isLoop"></param>
        /// <param name="volume"></param>
        /// <param name="isSingleton"></param>
        /// <param name="fadeIn_TimeMS"></param>
        /// <returns></returns>
        public NSoundInstance PlaySound(string path, bool isLoop, float volume, bool isSingleton, int fadeIn_TimeMS)
        {
            return PlaySound(path, string.Empty, isLoop, volume, isSingleton, fadeIn_TimeMS);
        }

        /// <summary>
        /// Play audio with non-special properties, except loop and category.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        public NSoundInstance PlaySound(string path, string category)
        {
            return PlaySound(path, category, false, DefaultVolume, false, NSoundInstance.NoFadeIn);
        }

        /// <summary>
        /// Play audio with non-special properties, except loop, category.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="category"></param>
        /// <param name="isLoop"></param>
        /// <returns></returns>
        public NSoundInstance PlaySound(string path, string category, bool isLoop)
        {
            return PlaySound(path, category, isLoop, DefaultVolume, false, NSoundInstance.NoFadeIn);
        }
        
        /// <summary>
        /// Play audio with non-special properties, except loop, volume.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="isLoop"></param>
        /// <param name="volume"></param>
        /// <returns></returns>
        public NSoundInstance PlaySound(string path, string category, bool isLoop, float volume)
        {
            return PlaySound(path, category, isLoop, volume, false, NSoundInstance.NoFadeIn);
        }

        /// <summary>
        /// Play audio with non-special properties, except loop, volume, singleton
        /// </summary>
        /// <param name="path"></param>
        /// <param name="isLoop"></param>
        /// <param name="volume"></param>
        /// <param name="isSingleton"></param>
        /// <returns></returns>
        public NSoundInstance PlaySound(string path, string category, bool isLoop, float volume, bool isSingleton)
        {
            return PlaySound(path, category, isLoop, volume, isSingleton, NSoundInstance.NoFadeIn);
        }

        /// <summary>
        /// Play audio with non-special properties, except loop, volume, singleton and fade
        /// </summary>
        /// <param name="path"></param>
        /// <param name="isLoop"></param>
        /// <param name="volume"></param>
        /// <param name="isSingleton"></param>
        /// <param name="fadeIn_TimeMS"></param>
        /// <returns></returns>
        public NSoundInstance PlaySound(string path, string category, bool isLoop, float volume, bool isSingleton, int fadeIn_TimeMS)
        {
            // isPlaying is always true here, so the block below always runs.
            bool isPlaying = true;
            NSoundInstance reproduceSoundNode = null;

            if (isPlaying)
            {
                if (isSingleton)
                {
                    // Singleton lookup is by file name taken from the path, compared with clip
                    // names of busy instances; a clip with the same name playing in another
                    // category also counts.
                    string name = string.Empty;
                    NCommon.RetrieveFilenameFromPath(path, out name);

                    reproduceSoundNode = GetSoundInstance(name);
                }

                // When a singleton is already playing, that instance is returned as is, with no
                // restart and no change of loop, volume or category.
                if (reproduceSoundNode == null)
                {
                    AudioClip clip = WrapperReference.ResourceManager.LoadSound(path);

                    reproduceSoundNode = GetSoundAvailableOrCreateNew();
                    // The pitch and pan arguments of this overload are ignored; defaults are
                    // always bound.
                    reproduceSoundNode.BindSound(clip, volume, DefaultPitch, DefaultPanStereo);
                    // Play must come after BindSound, since BindSound resets the time to 0 and
                    // marks the slot busy only for a non-null clip.
                    reproduceSoundNode.Play(category, isLoop, fadeIn_TimeMS, null);
                }

            }
            return reproduceSoundNode;
        }

        /// <summary>
        /// Reproduces a series of audio-loops. Audio are reproduced in a serial way.
        /// </summary>
        /// <param name="audioClips"></param>
        /// <returns></returns>
        public NSoundInstance PlaySoundSequence(params dtNSoundReproductableNode[] audioClips)
        {
            // Every clip is loaded up front so the instance can switch to the next one without
            // loading mid-playback.
            for (int m = 0; m < audioClips.Length; ++m)
            {
                audioClips[m].InternalLoad();
            }

            NSoundInstance reproductableSonudNode = GetSoundAvailableOrCreateNew();
            reproductableSonudNode.BindSoundSequence(audioClips);
            // Playback starts with the first node's loop flag and an empty category; an empty
            // array fails at index 0. A looping node never ends, so the nodes after it are never
            // reached.
            reproductableSonudNode.Play(audioClips[0].Loop);

            return reproductableSonudNode;
        }
        #endregion

        #region Pause_Resume_Stop_State
        /// <summary>
        /// Pause all the audios of the category (managed by the object). 
        /// </summary>
        /// <param name="category"></param>
        public void PauseAll(string category)
        {
            for (int m = 0; m < mSoundManagedNodes.Count; ++m)
            {
                NSoundInstance audioNode = mSoundManagedNodes[m];
                if (audioNode != null)
                {
                    if (!audioNode.IsAvailable)
                    {
                        if (audioNode.Category == category)
                        {
                            audioNode.Pause();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pause all the audios (managed by the object). 
        /// </summary>
        public void PauseAll()
        {
            for (int m = 0; m < mSoundManagedNodes.Count; ++m)
            {
                NSoundInstance audioNode = mSoundManagedNodes[m];                                                               
                if (audioNode != null)
                {
                    if (!audioNode.IsAvailable)
                    {
                        audioNode.Pause();
                    }
                }
            }
        }
        
        /// <summary>
        /// Resume all the audios of the category (managed by the object). 
        /// </summary>
        /// <param name="category"></param>
        public void ResumeAll(string category)
        {
            for (int m = 0; m < mSoundManagedNodes.Count; ++m)
            {
                NSoundInstance audioNode = mSoundManagedNodes[m];                                                               
                if (audioNode != null)
                {
                    if (!audioNode.IsAvailable)
                    {
                        if (audioNode.Category == category)
                        {
                            audioNode.Resume();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resume all the audios (managed by the object). 
        /// </summary>
        public void ResumeAll()
        {
            for (int m = 0; m < mSoundManagedNodes.Count; ++m)
            {
                NSoundInstance audioNode = mSoundManagedNodes[m];                                                               
                if (audioNode != null)
                {
                    if (!audioNode.IsAvailable)
                    {
                        audioNode.Resume();
                    }
                }
            }
        }

        /// <summary>
        /// Stop all the audios of the category (managed by the object). 
        /// </summary>
        /// <param name="category"></param>
        public void StopAll(string category)
        {
            for (int m = 0; m < mSoundManagedNodes.Count; ++m)
            {
                NSoundInstance audioNode = mSoundManagedNodes[m];                                                      
                if (audioNode != null)
                {
                    if (!audioNode.IsAvailable)
                    {
                        if (audioNode.Category == category)
                        {
                            audioNode.Stop();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stop all the audios (managed by the object). 
        /// </summary>
        public void StopAll()
        {
            for (int m = 0; m < mSoundManagedNodes.Count; ++m)
            {
                NSoundInstance audioNode = mSoundManagedNodes[m];                                                       
                if (audioNode != null)
                {
                    if (!audioNode.IsAvailable)
                    {
                        audioNode.Stop();
                    }
                }
            }
        }
        
        #endregion
                
        /// <summary>
        /// Gets a managed audio from the list of available audios.
        /// </summary>
        /// <param name="name"> AudioClip name</param>
        /// <returns></returns>
        public NSoundInstance GetSoundInstance(string name)
        {
            NSoundInstance result = null;
            
            for (int m = 0; m < mSoundManagedNodes.Count; ++m)
            {
                NSoundInstance audioNode = mSoundManagedNodes[m];                                                            
                if (audioNode != null)
                {
                    if (!audioNode.IsAvailable)
                    {
                        // Matches on clip name only, so two clips with the same name in different
                        // folders are treated as one.
                        if (audioNode.Name == name)
                        {
                            result = audioNode;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        #region Unity_Methods

        /// <summary>
        /// This method is on update when the class NSoundManagedNodes is not instantiated.
        /// </summary>
        void Update()
        {
            // Before registration, instances are not updated, so fades and end-of-clip handling
            // wait until the main sound manager exists.
            if (!mFully_Instantiated)
            {
                if (mEarlyBuild_WaitUpdate)
                {
                    if (WrapperReference.AppRuntime != null)
                    {
                        if (WrapperReference.AppRuntime.MainSoundManager != null)
                        {
                            mMainSoundManager = WrapperReference.AppRuntime.MainSoundManager;
                            mMainSoundManager.Internal_AddSoundManager(this);
                            mEarlyBuild_WaitUpdate = false;
                            // Both flags are set together; after this the first branch never runs
                            // again.
                            mFully_Instantiated = true;
                        }
                    }
                }
            }
            else
            {
                float dt = Time.deltaTime;

                if (mSoundManagedNodes != null)
                {
                    // Only busy instances are updated; each update may free its own slot, which
                    // keeps the list the same length.
                    for (int m = 0; m < (int)mSoundManagedNodes.Count; ++m)
                    {
                        NSoundInstance audioNode = mSoundManagedNodes[m];                                                       
                        if (audioNode != null)
                        {
                            if (!audioNode.IsAvailable)
                            {
                                audioNode.Update(dt);
                            }
                        }
                    }
                }
                else
                {
                    WrapperReference.LogWarning("NSoundManager::Update> mSoundManagedNodes is not instantiated!");
                }
            }
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        void OnDestroy()
        {
            try
            {
                // A manager that never registered has no main sound manager to leave, but still
                // frees its instances.
                if (mMainSoundManager != null)
                {
                    mMainSoundManager.Internal_RemoveSoundManager(this);
                }

                for (int m = 0; m < mSoundManagedNodes.Count; ++m)
                {
                    NSoundInstance audioNode = mSoundManagedNodes[m];                                                     
                    if (audioNode != null)
                    {
                        // Free stops each AudioSource and drops its link back to this manager.
                        audioNode.Free();
                    }
                    audioNode = null;
                }

                mIsTransferable = false;
                mSoundManagedNodes = null;
                mMainSoundManager = null;

            }
            catch (Exception exc)
            {
                WrapperReference.LogError(exc.Message);
            }
        }

        #endregion
    }
}
