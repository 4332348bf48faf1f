/*
 * Shakes a camera around its starting local position for a set time, then puts it back and fires a
 * callback. Update has to be called every frame with the frame time. Each call advances an angle,
 * offsets x and y by its cosine and sine scaled by NMath.Random amounts, and counts elapsed time.
 * Once the limit is passed, the next Update restores the start x and y and leaves z untouched.
 */
using System;

using UnityEngine;

using Assets.Scripts.com.dravazo.framewok.components.camera;

namespace Assets.Scripts.com.dravazo.framewok.core.math
{
	public class NEarthquakeSimulator
	{
		private float mMaxIntensityX;
		private float mMaxIntensityY;
		private float mFactorSpeed;
		private float mFactorAngularVelocity;
		private float mEarthquakeTimeCounter;
		private float mEarthquakeTimeLimit;

		private float mCameraInitX;
		private float mCameraInitY;
		private bool mFinished;
		private bool mRestored;

		private Action mOnFinishEarthquake;
		private NCameraExtension mCamera;

		public NEarthquakeSimulator(NCameraExtension camera, Action onFinishEarthquake, float maxIntensityX, float maxIntensityY, float earthquakeTime, float factorSpeed)
		{
			mCamera = camera;
			mFactorSpeed = factorSpeed;
			mMaxIntensityX = maxIntensityX;
			mMaxIntensityY = maxIntensityY;
			mEarthquakeTimeLimit = earthquakeTime;
			mOnFinishEarthquake = onFinishEarthquake;

			// The rest position is captured here, so the camera must already be in place when this
			// is constructed.
			mCameraInitX = mCamera.transform.localPosition.x;
			mCameraInitY = mCamera.transform.localPosition.y;

			mFinished = false;
			mEarthquakeTimeCounter = 0;
			mFactorAngularVelocity = 0;
		}

		public void Update(float dt)
		{
			if(!mFinished)
			{
				mFactorAngularVelocity += mFactorSpeed*dt;
				Vector3 l_cameraPosition = mCamera.transform.localPosition;
				l_cameraPosition.x = mCameraInitX + Mathf.Cos(mFactorAngularVelocity)*NMath.Random(0, mMaxIntensityX);
				l_cameraPosition.y = mCameraInitY + Mathf.Sin(mFactorAngularVelocity)*NMath.Random(0, mMaxIntensityY);
				mCamera.transform.localPosition = l_cameraPosition;

				// The frame that would pass the limit still moves the camera. Example: a limit of
				// 1.0 with dt 0.3 shakes on four calls (counter 0, 0.3, 0.6, 0.9) and restores on
				// the fifth.
				if(mEarthquakeTimeCounter + dt > mEarthquakeTimeLimit)
				{
					mEarthquakeTimeCounter = 0;
					mFinished = true;
				}
				else
				{
					mEarthquakeTimeCounter += dt;
				}


			}
			else
			{
				// The restore and callback run once, whether or not a callback was supplied.
				if(!mRestored)
				{
					mRestored = true;
					Vector3 l_cameraPosition = mCamera.transform.localPosition;
					l_cameraPosition.x = mCameraInitX;
					l_cameraPosition.y = mCameraInitY;
					mCamera.transform.localPosition = l_cameraPosition;

					if(mOnFinishEarthquake != null)
					{
						mOnFinishEarthquake();
					}

					mOnFinishEarthquake = null;
				}
			}
		}

		public void free()
		{
			mCamera = null;
			mOnFinishEarthquake = null;
		}
	}
}
