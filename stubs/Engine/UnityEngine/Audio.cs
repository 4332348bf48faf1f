// Stand-in for the Unity engine (UnityEngine): audio sources and clips that keep their values and play for the clip's length, silent unless
// samples were written into the clip (SetData); one microphone that records silence.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal AudioClip() { }
        public float length { get; internal set; }
        public int frequency { get; internal set; }
        // One channel of samples; null for a clip that holds none (it plays silence).
        internal float[] mData;

        // Writes data from offsetSamples on, wrapping round to the start of the clip.
        public bool SetData(float[] data, int offsetSamples)
        {
            if (mData == null) return false;
            for (int i = 0; i < data.Length; i++) mData[(offsetSamples + i) % mData.Length] = data[i];
            return true;
        }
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

        // The samples.Length clip samples played up to now, wrapping round the clip; mute is not applied.
        public void GetOutputData(float[] samples, int channel)
        {
            float[] data = clip?.mData;
            System.Array.Clear(samples);
            if (data == null || !isPlaying) return;
            int end = (int)((Time.time - mStartTime) * clip.frequency);
            for (int i = 0; i < samples.Length; i++) samples[i] = data[((end - samples.Length + i) % data.Length + data.Length) % data.Length];
        }

        // DFT magnitudes (over the transform length) of the last 2 × samples.Length output samples, windowed: bin k is at
        // k × frequency / 2 / samples.Length.
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            int n = samples.Length * 2;
            float[] x = new float[n];
            GetOutputData(x, channel);
            System.Array.Clear(samples);
            if (System.Array.TrueForAll(x, v => v == 0)) return;
            double[] w = new double[n];
            // The game asks for BlackmanHarris; any other window is taken as rectangular.
            for (int t = 0; t < n; t++)
            {
                double a = 2 * System.Math.PI * t / n;
                w[t] = x[t] * (window == FFTWindow.BlackmanHarris ? 0.35875 - 0.48829 * System.Math.Cos(a) + 0.14128 * System.Math.Cos(2 * a) - 0.01168 * System.Math.Cos(3 * a) : 1);
            }
            for (int k = 0; k < samples.Length; k++)
            {
                // The phasor e^(-2πikt/n) is turned step by step.
                double re = 0, im = 0, pr = 1, pi = 0, sr = System.Math.Cos(2 * System.Math.PI * k / n), si = -System.Math.Sin(2 * System.Math.PI * k / n);
                for (int t = 0; t < n; t++)
                {
                    re += w[t] * pr; im += w[t] * pi;
                    double r = pr * sr - pi * si; pi = pr * si + pi * sr; pr = r;
                }
                samples[k] = (float)(System.Math.Sqrt(re * re + im * im) / n);
            }
        }
    }

    public static class Microphone
    {
        public static string[] devices => new[] { "Microphone" };
        static AudioClip sClip;
        static bool sLoop;
        static float sStartTime;

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            sLoop = loop;
            sStartTime = Time.time;
            return sClip = new AudioClip { name = deviceName, length = lengthSec, frequency = frequency, mData = new float[lengthSec * frequency] };
        }

        // The sample the recording has reached in its clip (wrapping when it loops); 0 when the device is not recording.
        public static int GetPosition(string deviceName)
        {
            if (sClip == null || (deviceName != null && deviceName != sClip.name)) return 0;
            int recorded = (int)((Time.time - sStartTime) * sClip.frequency);
            return sLoop || recorded < sClip.mData.Length ? recorded % sClip.mData.Length : 0;
        }
    }
}
