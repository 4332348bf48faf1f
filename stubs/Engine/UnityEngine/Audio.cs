// Stand-in for the Unity engine (UnityEngine): audio sources and clips that keep their values and play silently for the clip's length; one silent microphone.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip() { }
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        bool mPlaying, mPaused;
        float mStartTime, mPauseTime;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public float panStereo { get; set; }
        public float time { get; set; }
        public bool isPlaying => mPlaying && !mPaused && (loop || Time.time - mStartTime < (clip != null ? clip.length : 0));

        public void Play() { mPlaying = true; mPaused = false; mStartTime = Time.time; }
        public void Stop() { mPlaying = mPaused = false; }
        public void Pause() { if (isPlaying) { mPaused = true; mPauseTime = Time.time; } }
        public void UnPause() { if (mPaused) { mPaused = false; mStartTime += Time.time - mPauseTime; } }
        public void GetOutputData(float[] samples, int channel) => System.Array.Clear(samples);
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) => System.Array.Clear(samples);
    }

    public static class Microphone
    {
        public static string[] devices => new[] { "Microphone" };
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency) => new AudioClip { name = deviceName, length = lengthSec };
    }
}
