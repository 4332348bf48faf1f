using UnityEngine;
using Assets.Scripts.com.dravazo.framewok.components.sound.data;
using Assets.Scripts.com.dravazo.framewok.utils;

namespace Assets.Scripts.com.dravazo.framewok.components.sound
{
    /// <summary>
    /// Class to manage reproduble list of sounds. Each sound is reproduced in a sequencial way.
    /// </summary>
    public class NSoundReproductableList : MonoBehaviour
    {        
        // The presentation of the editor per inspector pannel.
        [Header("Reproductable list of Audio Clips")]

        public dtNSoundNodeEditor[] AudioClips;

        private int mCurrentIndex;
        private dtNSoundNodeEditor mCurrentSoundNode;
        private AudioSource mAudioSource;

        #region Unity_Methods
        void Start()
        {
            mCurrentIndex = 0;

            // The list owns its own AudioSource, separate from any NSoundManager pool.
            mAudioSource = NUnityUtils.CreateAudioSoure(gameObject);
            mCurrentSoundNode = NextAudioAndPlay();
        }

        /// <summary>
        /// Method used to load gho next audio-loop including the parameters setings and reproduce it.
        /// </summary>
        /// <returns></returns>
        private dtNSoundNodeEditor NextAudioAndPlay()
        {
            // Empty has a null clip, so HasValues is false and Update stops asking for the next
            // clip once the list is done.
            dtNSoundNodeEditor soundNode = dtNSoundNodeEditor.Empty;

            if (AudioClips != null)
            {
                if (AudioClips.Length > mCurrentIndex)
                {
                    // The index moves on before the clip plays, so each entry is played once and
                    // the list does not wrap around.
                    soundNode = AudioClips[mCurrentIndex++];
                    mAudioSource.clip = soundNode.AudioClip;
                    mAudioSource.volume = soundNode.Volume;
                    mAudioSource.pitch = soundNode.Pitch;
                    mAudioSource.loop = soundNode.Loop;
                    
                    mAudioSource.Play();
                }
            }

            return soundNode;
        }

        void Update()
        {
            // A looping entry keeps isPlaying true, so the list never moves past it.
            if (mCurrentSoundNode.HasValues && !mAudioSource.isPlaying)
            {
                mCurrentSoundNode = NextAudioAndPlay();
            }
        }
        #endregion
    }
}
