/*
 * Detects blowing into the microphone. The first device records a looping 5-second, 48 kHz clip,
 * which a muted AudioSource added to the given GameObject plays back. Each Update measures the
 * output's RMS level, its decibels against 0.1 and its strongest spectrum frequency, then passes
 * the decibels through a low-pass filter to set IsBlowing. Whenever the interval created in the
 * constructor ends, OnEndInterval re-arms it and pauses analysis until the microphone reports a
 * positive record position again. Free stops playback and drops the buffers.
 */
using UnityEngine;
using System.Collections.Generic;

using Assets.Scripts.com.dravazo.framework.utils.system.callbackTimer;
using Assets.Scripts.com.dravazo.framewok.core.events;

namespace Assets.Scripts.com.dravazo.framewok.utils {
	public class NSoundProcessing_Blowing {
		private const int BUFFER_IN_SECONDS = 5;
		private const int FREQUENCY = 48000;
		private const int SAMPLECOUNT = 1024;
		private const float REFVALUE = 0.1f;
		private const float THRESHOLD = 0.02f;
		private const float ALPHA = 0.05f;

		public const int CLAMP = 160;
		public const int RECORDED_LENGTH = 50;
		public const int REQUIRED_BLOW_TIME = 1;

		private AudioSource mAudioSource;
		private float[] mSamples;
		private float[] mSpectrum;

		private List<float> mDb_Values;
		private List<float> mPitch_Values;

		public float mRms_Value;
		public float mDb_Value;
		public float mPitch_Value;

		private int mBlowingTime;
		private float mLowPassResults;
		private float mPeakPowerForChannel;

		private GameObject mGO_Parent;
		private bool mIsBlowing;
		private bool mWaitForTheMicrophone;

		private string mCurrentMicrophoneDevice;

		private NInterval<bool> mITime;

		public NSoundProcessing_Blowing(GameObject go_parent){
			mGO_Parent = go_parent;
			// Needs at least one microphone; with none, indexing devices throws.
			mCurrentMicrophoneDevice = Microphone.devices[0];

			// The source plays the looping microphone clip muted, so its samples can be read
			// without being heard.
			mAudioSource = mGO_Parent.AddComponent<AudioSource>();
			mAudioSource.clip = Microphone.Start(mCurrentMicrophoneDevice, true, BUFFER_IN_SECONDS, FREQUENCY);
			mAudioSource.loop = true;
			mAudioSource.mute = true;
			mAudioSource.Play();

			mSamples = new float[SAMPLECOUNT];
			mSpectrum = new float[SAMPLECOUNT];
			mDb_Values = new List<float>();
			mPitch_Values = new List<float>();

			mITime = new NInterval<bool>(BUFFER_IN_SECONDS * 1000);
			mITime.AddEventListener(NIntervalEvent.END_INTERVAL, OnEndInterval);
		}

		public bool IsBlowing{ get{ return mIsBlowing; } }

		/// <summary>
		/// Replaces the finished interval with a fresh one set up with 5000, so the microphone wait
		/// comes back each time an interval ends.
		/// </summary>
		private void OnEndInterval(NIntervalEvent iEvent, bool argument){
			mITime.Free();
			mITime = null;

			mITime = new NInterval<bool>(5000);
			mITime.AddEventListener(NIntervalEvent.END_INTERVAL, OnEndInterval);
			mWaitForTheMicrophone = true;
		}

		private void AnalyzeSound(){
			mAudioSource.GetOutputData(mSamples, 0);
			float sum = 0f;

			for(int i = 0; i < SAMPLECOUNT; i++){
				sum += (Mathf.Pow(mSamples[i], 2f));
			}

			mRms_Value = Mathf.Sqrt(sum / SAMPLECOUNT);
			// With REFVALUE 0.1, an RMS of 0.1 gives 0 dB and 0.01 gives -20 dB; silence gives
			// Log10(0), negative infinity, hence the clamp below.
			mDb_Value = 20f * Mathf.Log10(mRms_Value / REFVALUE);

			if(mDb_Value < -160f) mDb_Value = -160f;

			mAudioSource.GetSpectrumData(mSpectrum, 0, FFTWindow.BlackmanHarris);
			float maxValue = 0.0f;
			int maxIndex = 0;

			for (int i = 0; i < SAMPLECOUNT; i++){
				if((mSpectrum[i] > maxValue) && (mSpectrum[i] > THRESHOLD)){
					maxValue = mSpectrum[i];
					maxIndex = i;
				}
			}

			// Shifts the peak bin by its neighbours' ratios for a finer estimate. Each bin spans
			// 24000/1024 ≈ 23.4 Hz, so bin 10 alone is about 234 Hz; with no bin above THRESHOLD
			// the index stays 0 and the pitch is 0.
			float freqN = maxIndex;
			if(maxIndex > 0 && maxIndex < SAMPLECOUNT - 1){
				float dl = mSpectrum[maxIndex - 1]/mSpectrum[maxIndex];
				float dr = mSpectrum[maxIndex + 1]/mSpectrum[maxIndex];
				freqN += 0.5f * (dr * dr - dl * dl);
			}
			mPitch_Value = freqN * (FREQUENCY / 2) / SAMPLECOUNT;
		}

		/// <summary>
		/// mBlowingTime counts successive calls whose smoothed level is above -30 dB while the
		/// recorded average pitch is exactly zero; IsBlowing needs a smoothed level above 1.3 and
		/// an RMS above 0.19 in this call.
		/// </summary>
		private void DeriveBlow(){
			UpdateRecords(mDb_Value, mDb_Values);
			UpdateRecords(mPitch_Value, mPitch_Values);

			float sum = 0f;
			foreach(float along in mPitch_Values)
				sum += (along);
			sum /= mPitch_Values.Count;

			mLowPassResults = LowPassFilter(mDb_Value);

			if((mLowPassResults > -30f) && (sum == 0)){
				mBlowingTime++;
			}else
				mBlowingTime = 0;

			if((mLowPassResults > 1.3f) && (mRms_Value > 0.19f)){
				mIsBlowing = true;
			}else
				mIsBlowing = false;
		}

		/// <summary>
		/// Removes before adding only when over RECORDED_LENGTH, so a list settles at 51 values: 51
		/// drops to 50, then goes back to 51.
		/// </summary>
		private void UpdateRecords(float val, List<float> record){
			if(record.Count > RECORDED_LENGTH)
				record.RemoveAt(0);
			record.Add(val);
		}

		/// <summary>
		/// Exponential smoothing with ALPHA 0.05: starting from 0, a steady -20 dB input gives -1,
		/// then -1.95, and only slowly approaches -20.
		/// </summary>
		private float LowPassFilter(float peakVolume){
			return ALPHA * peakVolume + (1.0f - ALPHA) * mLowPassResults;
		}

		public void Update(float dt){
			if(mITime!=null)
				mITime.Update(dt);

			// While waiting, the source is kept playing but muted, and no analysis runs; the wait
			// ends once the microphone records again.
			if(mWaitForTheMicrophone){
				mAudioSource.Play();
				mAudioSource.mute = true;
				mWaitForTheMicrophone = Microphone.GetPosition(mCurrentMicrophoneDevice) <= 0;
			}else{
				AnalyzeSound();
				DeriveBlow();
			}
		}

		public void Free(){
			if(mITime!=null)
				mITime.Free();
			mITime = null;

			mAudioSource.Stop();
			mAudioSource = null;

			mSamples = null;
			mSpectrum = null;

			mGO_Parent = null;
		}
	}
}
