/*
 * Each instance is one pooled playback slot around a single AudioSource that Create attaches to
 * the owning NSoundManager's GameObject. The manager hands out an available slot, calls BindSound
 * or BindSoundSequence and then Play, and calls Update every frame while the slot is busy. Update
 * runs fades, detects the end of a clip to advance a sequence or return the slot to the pool, and
 * reapplies master settings when they change. Heard volume is the instance volume times the
 * manager's master Volume times the category volume, pitch is instance times master, and pan is
 * instance plus master. Create must come first, because binding and every setter write to the
 * AudioSource.
 */
using UnityEngine;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.dravazo.framework.utils.system.callbackTimer;
using Assets.Scripts.com.dravazo.framewok.core.events;
using System;

namespace Assets.Scripts.com.dravazo.framewok.components.sound.data
{
    /// <summary>
    /// Floating point to play an audio.
    /// </summary>
    public class NSoundInstance
    {
        /// <summary>
        /// Play treats both this value and 0 as "no fade".
        /// </summary>
        public const int NoFadeIn = -1;
        public const float MaximumVolume = 1.0f;

        // Parent.
        private NSoundManager mSoundManager;
        /// <summary>
        /// Master volume, pitch and pan as last seen by Update; a difference from the manager's
        /// current values makes Update reapply the combined settings.
        /// </summary>
        private float mOld_MasterVolume;
        private float mOld_MasterPitch;
        private float mOld_MasterPanStereo;       

        // Sound specific.
        private float mVolumeCategory;
        /// <summary>
        /// Category factor fetched from the manager in Play (1.0 for a category it has never
        /// stored) and reset to the default by Stop.
        /// </summary>
        private float mVolume;
        private float mPitch;
        private float mPanStereo;
        private string mCategoryName;

        /// <summary>
        /// True when the slot is free for reuse; the manager skips available slots when updating,
        /// pausing, resuming, stopping or looking one up by name.
        /// </summary>
        private bool mIsAvailable;
        private bool mIsInPause;
        private AudioSource mAudioSource;
        /// <summary>
        /// Invoked once with the AudioSource when playback ends by itself; Stop and Free drop it
        /// without invoking it.
        /// </summary>
        private Action<AudioSource> mOnFinishCallback;
        /// <summary>
        /// Bit flags: Normal marks a bound sound and combines with FadeIn, FadeOut or
        /// ReproductableList, while Wait marks an unbound slot.
        /// </summary>
        private EnumNSoundInternalState mCurrentInternalState;

        // Reproductable list.
        private int mCurrentRL_Index;
        /// <summary>
        /// Nodes of the current sequence, with the index of the one playing; only read while the
        /// ReproductableList flag is set.
        /// </summary>
        private dtNSoundReproductableNode[] mReproductableList;

        // Fade-In/Out.
        private NInterval<float> mFO_Timer;

        #region Getters_Setters

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="soundManager"></param>
        internal NSoundInstance(NSoundManager soundManager)
        {
            // Only Create calls this in the shown code, and Create also supplies the AudioSource
            // and marks the slot available.
            mSoundManager = soundManager;

            mVolume = NSoundManager.DefaultVolume;
            mPitch = NSoundManager.DefaultPitch;
            mPanStereo = NSoundManager.DefaultPanStereo;
            mCurrentInternalState = EnumNSoundInternalState.Wait;

            // Seeding these with the manager's current values keeps the first Update from treating
            // them as changed.
            mOld_MasterVolume = mSoundManager.Volume;
            mOld_MasterPitch = mSoundManager.Pitch;
            mOld_MasterPanStereo = mSoundManager.PanStereo;
        }

        public bool IsAvailable
        {
            get
            {
                return mIsAvailable;
            }
        }

        public UnityEngine.AudioSource AudioSource
        {
            get
            {
                 return mAudioSource; 
            }
        }

        public float Volume
        {
            get
            {
                return mVolume;
            }
            set
            {
                mVolume = value;
                // For example, 0.5 with master 0.8 and category 1.0 gives an AudioSource volume of
                // 0.4. The fade code writes here too, so during a fade mVolume holds the ramped
                // value, not the target.
                mAudioSource.volume = mVolume * mSoundManager.Volume * mVolumeCategory;
            }
        }

        public float Pitch
        {
            get
            {
                return mPitch;
            }
            set
            {
                mPitch = value;
                // Unlike Play, this writes the instance pitch without the master factor; the
                // product is applied again by the next Play or when Update sees the master pitch
                // change.
                mAudioSource.pitch = mPitch;
            }
        }

        public float PanStereo
        {
            get
            {
                return mPanStereo;
            }
            set
            {
                mPanStereo = value;
                // Likewise written without the master pan offset that Play and Update add.
                mAudioSource.panStereo = mPanStereo;
            }
        }

        public float Time
        {
            get
            {
                return mAudioSource.time;                
            }
            set
            {
                mAudioSource.time = value;
            }
        }

        /// <summary>
        /// Returns the clip length in seconds.
        /// </summary>
        public float Length
        {
            get
            {
                // Needs a bound clip; a released slot has its clip set to null.
                return mAudioSource.clip.length;
            }
        }

        public string Name
        {
            get
            {
                // Used by the manager's singleton lookup, which only checks busy slots, where a
                // clip is bound.
                return mAudioSource.clip.name;
            }
        }

        public string Category
        {
            get
            {
                return mCategoryName;
            }
            set
            {
                mCategoryName = value;
            }
        }
        
        internal void SetIsAvailable(bool isAvailable)
        {
            mIsAvailable = isAvailable;
        }

        internal void SetAudioSource(AudioSource audioSource)
        {
            mAudioSource = audioSource;
        }

        /// <summary>
        /// The manager calls this for busy slots of a category whose stored volume changed, so the
        /// new factor is heard at once.
        /// </summary>
        internal void SetUpdateVolumeCategory(float volume)
        {
            mVolumeCategory = volume;
            mAudioSource.volume = mVolume * mSoundManager.Volume * mVolumeCategory;
        }
        
        internal void BindSoundSequence(params dtNSoundReproductableNode[] audioClips)
        {
            mReproductableList = audioClips;
            
            // An empty array leaves the slot unchanged.
            if (mReproductableList.Length > 0)
            {
                mCurrentRL_Index = 0;
                
                dtNSoundReproductableNode node = mReproductableList[mCurrentRL_Index];

                // The manager loads every node's clip before calling this, so AudioClip is already
                // resolved here.
                BindSound(node.AudioClip,
                          node.Volume,
                          node.Pitch,
                          node.StereoPan);

                // Set after BindSound, which only ensures Normal, so the ReproductableList flag
                // makes Update step through the remaining nodes.
                mCurrentInternalState = EnumNSoundInternalState.Normal | EnumNSoundInternalState.ReproductableList;
            }

        }

        internal void BindSound(AudioClip audioClip)
        {
            // Called with null to release the slot.
            BindSound(audioClip, NSoundManager.DefaultVolume, NSoundManager.DefaultPitch, NSoundManager.DefaultPanStereo);
        }
       
        internal void BindSound(AudioClip audioClip, float volume, float pitch, float stereoPan)
        {
            // Rewinding before swapping the clip makes a reused slot start from the beginning.
            mAudioSource.time = 0;
            mAudioSource.clip = audioClip;
            // A null clip frees the slot; any other clip marks it busy.
            mIsAvailable = (audioClip != null) ? false : true;

            mVolume = volume;
            mPitch = pitch;
            mPanStereo = stereoPan;

            // A freed slot drops its sequence and goes back to Wait. A busy slot that already has
            // Normal keeps its other flags, which is how ReproductableList survives when Update
            // binds the next node.
            if (mIsAvailable)
            {
                mReproductableList = null;
                mCurrentInternalState = EnumNSoundInternalState.Wait;
            }
            else if ((mCurrentInternalState & EnumNSoundInternalState.Normal) != EnumNSoundInternalState.Normal)
            {
                mCurrentInternalState = EnumNSoundInternalState.Normal;
            }
        }

        /// <summary>
        /// Reproduces a sound with Fade-In parameterization.
        /// </summary>
        /// <param name="isLoop"></param>
        /// <param name="fadeIn_TimeMS"></param>
        internal void Play(string category, bool isLoop, int fadeIn_TimeMS, Action<AudioSource> callback)
        {
            mOnFinishCallback = callback;
            mCategoryName = category;
            // Example: instance 0.5, master 1.0 and category 0.6 give a heard volume of 0.3.
            mVolumeCategory = mSoundManager.GetVolumeCategoryState(category);

            mAudioSource.Play();
            mAudioSource.loop = isLoop;
            mAudioSource.volume = mVolume * mSoundManager.Volume * mVolumeCategory;
            mAudioSource.pitch = mPitch * mSoundManager.Pitch;
            // Pan is offset by the master pan, so the default master pan of 0 keeps the sound's own.
            mAudioSource.panStereo = mPanStereo + mSoundManager.PanStereo;

            // Any other value, such as 500, starts a fade-in. The state is replaced by
            // Normal|FadeIn, which would drop a ReproductableList flag, so the sequence paths pass
            // NoFadeIn. The source starts silent, and the timer keeps mVolume as its target
            // because Update overwrites mVolume while ramping.
            if ((fadeIn_TimeMS != NoFadeIn) && (fadeIn_TimeMS != 0))
            {
                mCurrentInternalState = EnumNSoundInternalState.Normal | EnumNSoundInternalState.FadeIn;
                mAudioSource.volume = 0;

                mFO_Timer = new NInterval<float>(fadeIn_TimeMS, 0, mVolume);
                mFO_Timer.AddEventListener(NIntervalEvent.END_INTERVAL, OnEndInterval_FO);
            }
        }
        
        internal void Play(bool isLoop)
        {
            // The sequence path uses this: empty category, no fade and no callback.
            Play(string.Empty, isLoop, NoFadeIn, null);
        }

        internal void Play(bool isLoop, string category)
        {
            Play(category, isLoop, NoFadeIn, null);
        }

        /// <summary>
        /// Pauses the audio-loop.
        /// </summary>
        internal void Pause()
        {
            // The flag stops Update from reading the paused, non-playing source as finished and
            // releasing it.
            mIsInPause = true;
            mAudioSource.Pause();
        }

        /// <summary>
        /// Resumes the audio-loop.
        /// </summary>
        internal void Resume()
        {
            mIsInPause = false;
            mAudioSource.UnPause();
        }

        /// <summary>
        /// Stops audio reproduction.
        /// </summary>
        internal void Stop()
        {
            // Frees the slot at once without invoking the finish callback; the clip and state
            // flags stay until the next BindSound.
            mIsInPause = false;
            mIsAvailable = true;
            mOnFinishCallback = null;
            mVolumeCategory = NSoundManager.DefaultVolume;
            mCategoryName = string.Empty;
            mAudioSource.Stop();
        }
                
        /// <summary>
        /// Starts reducing tha audio.
        /// </summary>
        /// <param name="milliseconds"></param>
        public void FadeOut(int milliseconds)
        {
            // Starts only on a bound sound that is not already fading out; a running fade-in gives
            // way because Update lets FadeOut take precedence. The new timer targets the current
            // mVolume, so 0.8 ramps down to 0 over the given time.
            if (((mCurrentInternalState & EnumNSoundInternalState.Normal) == EnumNSoundInternalState.Normal)
                    &&
                    ((mCurrentInternalState & EnumNSoundInternalState.FadeOut) != EnumNSoundInternalState.FadeOut))
            {
                mCurrentInternalState |= EnumNSoundInternalState.FadeOut;
                mFO_Timer = new NInterval<float>(milliseconds, 0, mVolume);
                mFO_Timer.AddEventListener(NIntervalEvent.END_INTERVAL, OnEndInterval_FO);
            }
        }

        /// <summary>
        /// Runs when the fade timer ends.
        /// </summary>
        private void OnEndInterval_FO(NIntervalEvent iEvent, float argument)
        {
            if (mFO_Timer != null)
            {
                mFO_Timer.Free();
            }
            mFO_Timer = null;

            // An ended fade-out stops the sound and frees the slot; each flag is toggled off only
            // after checking that it is set.
            if ((mCurrentInternalState & EnumNSoundInternalState.FadeOut) == EnumNSoundInternalState.FadeOut)
            {
                mCurrentInternalState ^= EnumNSoundInternalState.FadeOut;
                Stop();
            }

            if ((mCurrentInternalState & EnumNSoundInternalState.FadeIn) == EnumNSoundInternalState.FadeIn)
            {
                // After a fade-in the sound keeps playing at the volume the ramp reached.
                mCurrentInternalState ^= EnumNSoundInternalState.FadeIn;
            }
        }

        /// <summary>
        /// Fade-In and Fade-out update actions.
        /// </summary>
        /// <param name="dt"></param>
        internal void Update(float dt)
        {
            // Free slots and paused ones are left alone.
            if (!mIsAvailable && !mIsInPause)
            {
                // Captured before a sequence may rebind the source, and used below to decide
                // whether master settings are synced this frame.
                bool audioSourceIsPlaying = mAudioSource.isPlaying;
                
                if ((mCurrentInternalState & EnumNSoundInternalState.Normal) == EnumNSoundInternalState.Normal)
                {
                    if ((((mCurrentInternalState & EnumNSoundInternalState.FadeIn) == EnumNSoundInternalState.FadeIn) ||
                            ((mCurrentInternalState & EnumNSoundInternalState.FadeOut) == EnumNSoundInternalState.FadeOut)))
                    {
                        if (mFO_Timer != null)
                        {
                            // When both fade flags are set, fade-out wins.
                            bool isFadeIn = ((mCurrentInternalState & EnumNSoundInternalState.FadeOut) != EnumNSoundInternalState.FadeOut);

                            // Computed before the timer advances. With a target of 0.8 and a
                            // quarter of the total time elapsed, a fade-in gives 0.2 and a
                            // fade-out gives 0.6.
                            Volume = mFO_Timer.Arguments * (!isFadeIn ?
                                                            (1.0f - mFO_Timer.ActualTime / mFO_Timer.TotalTimeInSeconds) :
                                                            (mFO_Timer.ActualTime / mFO_Timer.TotalTimeInSeconds));

                            mFO_Timer.Update(dt);
                        }
                    }

                    // Not playing while not paused means the clip ended; a looping source keeps
                    // playing and never reaches this.
                    if (!mAudioSource.isPlaying)
                    {
                        if ((mCurrentInternalState & EnumNSoundInternalState.ReproductableList) == EnumNSoundInternalState.ReproductableList)
                        {

                            // The pre-increment moves to the next node. With three nodes, the end
                            // of node 2 makes the index 3, which is not below the length, so the
                            // sequence finishes.
                            if (mReproductableList.Length > ++mCurrentRL_Index)
                            {
                                dtNSoundReproductableNode node = mReproductableList[mCurrentRL_Index];

                                BindSound(node.AudioClip,
                                          node.Volume,
                                          node.Pitch,
                                          node.StereoPan);

                                // Later nodes keep the category and finish callback, with no fade.
                                Play(mCategoryName, node.Loop, NoFadeIn, mOnFinishCallback);
                            }
                            else
                            {
                                // The slot is released before the callback, so the callback
                                // receives the AudioSource with its clip already cleared.
                                this.mSoundManager.OnFinishedSoundManagedNode(this);

                                SetIsAvailable(true);
                                this.BindSound(null);

                                if (mOnFinishCallback != null)
                                {
                                    mOnFinishCallback(this.mAudioSource);
                                }

                                mOnFinishCallback = null;
                            }
                        }
                        else if ((mCurrentInternalState & EnumNSoundInternalState.Normal) == EnumNSoundInternalState.Normal)
                        {
                            // A single sound runs its callback before the slot is released, while
                            // the clip is still bound.
                            if (mOnFinishCallback != null)
                            {
                                mOnFinishCallback(mAudioSource);
                            }
                            mOnFinishCallback = null;

                            mSoundManager.OnFinishedSoundManagedNode(this);

                            SetIsAvailable(true);
                            BindSound(null);
                        }
                    }
                }

                //----------- Update changes in master setttings.
                if (audioSourceIsPlaying)
                {
                    // Runs only when the source was playing at the start of the frame, so master
                    // changes made during a pause are applied on the first playing frame after it.
                    float newVolume = this.mSoundManager.Volume;
                    float newPitch = this.mSoundManager.Pitch;
                    float newPanStereo = this.mSoundManager.PanStereo;

                    if (mOld_MasterVolume != newVolume)
                    {
                        // Example: master volume dropping from 1.0 to 0.5 halves the heard volume
                        // at once.
                        mAudioSource.volume = mVolume * mSoundManager.Volume * mVolumeCategory;
                    }
                    
                    if (mOld_MasterPitch != newPitch)
                    {
                        mAudioSource.pitch = mPitch * mSoundManager.Pitch;
                    }

                    if (mOld_MasterPanStereo != newPanStereo)
                    {
                        mAudioSource.panStereo = mPanStereo + mSoundManager.PanStereo;
                    }

                    mOld_MasterVolume = newVolume;
                    mOld_MasterPitch = newPitch;
                    mOld_MasterPanStereo = newPanStereo;
                }
            } 
        }
                
        /// <summary>
        /// Destructor.
        /// </summary>
        internal void Free()
        {
            // The manager calls this when it is destroyed. Afterwards the manager and AudioSource
            // references are null, so the setters and Play can no longer be used.
            mIsInPause = false;
            mIsAvailable = true;
            mOnFinishCallback = null;
            mSoundManager = null;

            if (mAudioSource != null)
            {
                // Stopped, but not removed from the GameObject.
                mAudioSource.Stop();
            }

            mAudioSource = null;
        }

        /// <summary>
        /// Factory class method.
        /// </summary>
        /// <param name="soundManager"></param>
        /// <returns></returns>
        public static NSoundInstance Create(NSoundManager soundManager)
        {
            NSoundInstance result = new NSoundInstance(soundManager);

            result.SetAudioSource(NUnityUtils.CreateAudioSoure(soundManager.gameObject));
            // Starting as available lets the manager's pool search return it, and the manager then
            // binds a clip.
            result.SetIsAvailable(true);

            return result;
        }
        #endregion
    }

}
