/*
 * Describes one step of a sound sequence by resource path and playback settings.
 * NSoundManager.PlaySoundSequence calls InternalLoad on each element to resolve its clip, then
 * NSoundInstance binds and plays the steps in order. The editor class instead holds a clip set in
 * the inspector and is read by NSoundReproductableList, which stops advancing at an entry whose
 * HasValues is false.
 */
using UnityEngine;
using System;
using Assets.Scripts.com.dravazo.framewok.core;

namespace Assets.Scripts.com.dravazo.framewok.components.sound.data
{
    /// <summary>
    /// Value type that defines the audio csound clip referenced wit a series of parameters and the path.
    /// </summary>
    public struct dtNSoundReproductableNode
    {
        /// <summary>
        /// Create starts from a copy of this default value, so each result is an independent
        /// struct.
        /// </summary>
        static dtNSoundReproductableNode M_Empty = new dtNSoundReproductableNode();
                
        private AudioClip mAudioClip;
        public string Path;
        public float Volume;
        public float Pitch;
        public float StereoPan;
        public bool Loop;

        public AudioClip AudioClip
        {
            get
            {
                return mAudioClip;
            }
        }

        /// <summary>
        /// Works on whichever copy it is called on. PlaySoundSequence calls it through the array
        /// element, so the loaded clip stays in the array that is passed on to the instance.
        /// </summary>
        internal void InternalLoad()
        {
            mAudioClip = WrapperReference.ResourceManager.LoadSound(Path);
        }

        public static dtNSoundReproductableNode Create(string path, bool loop, float volume, float pitch, float stereoPan)
        {
            dtNSoundReproductableNode result = dtNSoundReproductableNode.M_Empty;
            result.Path = path;
            result.Volume = volume;
            result.Pitch = pitch;
            result.StereoPan = stereoPan;
            result.Loop = loop;

            return result;
        }

        public static dtNSoundReproductableNode Create(string path, bool loop)
        {
            dtNSoundReproductableNode result = dtNSoundReproductableNode.M_Empty;
            result.Path = path;
            // Same as NSoundManager's default volume, pitch and pan.
            result.Volume = 1;
            result.Pitch = 1;
            result.StereoPan = 0;
            result.Loop = loop;

            return result;
        }

        public static dtNSoundReproductableNode Create(string path)
        {
            dtNSoundReproductableNode result = dtNSoundReproductableNode.M_Empty;
            result.Path = path;
            result.Volume = 1;
            result.Pitch = 1;
            result.StereoPan = 0;
            result.Loop = false;

            return result;
        }

    }


    /// <summary>
    /// Value type that defines the audio csound clip and its parameters by its unique AudioClip instance
    /// not retrieved by Path.
    /// </summary>
    [Serializable]
    public class dtNSoundNodeEditor
    {
        /// <summary>
        /// This is a class, so Empty returns the same shared object every time; its null clip makes
        /// HasValues false.
        /// </summary>
        static dtNSoundNodeEditor M_Empty = new dtNSoundNodeEditor();                        
        public bool Loop;
        public AudioClip AudioClip;
        [Range(0.0f, 1.0f)]
        public float Volume = 1.0f;
        [Range(-3.0f, 3.0f)]
        public float Pitch = 1.0f;

        public static dtNSoundNodeEditor Empty
        {
            get
            {
                return M_Empty;
            }
        }

        public bool HasValues
        {
            get
            {
                return AudioClip != null;
            }
        }
    }
}
