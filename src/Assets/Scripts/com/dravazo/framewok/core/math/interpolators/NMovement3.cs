/*
 * Moves a 3D point along a straight line from a start position to an end position while a
 * normalized time runs from 0 to 1. Initialize caches the per-axis distances and resets the time,
 * and TimerSpeed defaults to 0.1 per unit of dt. Each Update sets X, Y and Z to start plus
 * distance times time, then advances the time. After the time is clamped to 1, the finish callback
 * runs on each further Update.
 */
namespace Assets.Scripts.com.dravazo.framewok.core.math.interpolators
{
    using UnityEngine;
    using System;

	public class NMovement3
	{
		public const float DEFAULT_TIME = 1.0f;
		public const float DEFAULT_TIMER_SPEED = 0.001f;
		
		protected float mX;
		protected float mY;
		protected float mZ;
		protected float mInitX;
		protected float mInitY;
		protected float mInitZ;
		protected float mFinalX;
		protected float mFinalY;
		protected float mFinalZ;
		
		protected float mDistanceX;
		protected float mDistanceY;
		protected float mDistanceZ;
		protected float mCurrentTime;
		protected float mTimerSpeed;
		
		protected bool mOnFinishMovement;
		protected Action<NMovement3> mOnFinish;
		
		public NMovement3(Action<NMovement3> onFinish, float initX, float initY, float initZ, float finalX, float finalY, float finalZ)
		{
			mOnFinish = onFinish;
			Initialize(initX, initY, initZ, finalX, finalY, finalZ);
		}
		
		public virtual float InitX
		{
			get { return mInitX; }
			set { mInitX = value; }
		}
		
		public virtual float InitY
		{
			get { return mInitY; }
			set { mInitY = value; }
		}
		
		/// <summary>
		/// Like InitX and InitY, setting this leaves mDistanceZ unchanged, so the end point moves
		/// with the start.
		/// </summary>
		public virtual float InitZ
		{
			get { return mInitZ; }
			set { mInitZ = value; }			
		}
		
		public virtual float FinalX
		{
			get { return mFinalX; }
		}
		
		public virtual float FinalY
		{
			get { return mFinalY; }
		}
		
		public virtual float FinalZ
		{
			get { return mFinalZ; }
		}
		
		public virtual float X
		{
			get { return mX; }
		}
		
		public virtual float Y
		{
			get { return mY; }
		}
		
		public virtual float Z
		{
			get { return mZ; }
		}
		
		public virtual float CurrentTime
		{
			get { return mCurrentTime; }
			set
			{
				// Out-of-range input is clamped, not rejected: 1.5 is stored as 1.0; the finished
				// flag stays unchanged.
				value = (value < 0.0f) ? 0.0f : value;
				value = (value > NMovement3.DEFAULT_TIME) ? NMovement3.DEFAULT_TIME : value;
				mCurrentTime = value;
			}
		}
		
		public virtual float TimerSpeed
		{
			get { return mTimerSpeed; }
			set { mTimerSpeed = value; }
		}
		
		protected virtual void Initialize(float initX, float initY, float initZ, float finalX, float finalY, float finalZ)
		{
			mX = mInitX = initX;
			mY = mInitY = initY;
			mZ = mInitZ = initZ;
			mFinalX = finalX;
			mFinalY = finalY;
			mFinalZ = finalZ;
			
			mDistanceX = mFinalX - mInitX;
			mDistanceY = mFinalY - mInitY;
			mDistanceZ = mFinalZ - mInitZ;
			
			mCurrentTime = 0.0f;
			// The default speed means that about ten Update calls with dt 1 bring the time from 0
			// to 1.
			mTimerSpeed = 0.1f;
			mOnFinishMovement = false;
		}
		
		/// <summary>
		/// TimerSpeed and the callback survive a reset; only the position, time and finished flag
		/// return to their start values.
		/// </summary>
		public virtual void Reset()
		{
			mX = mInitX;
			mY = mInitY;
			mZ = mInitZ;
			mCurrentTime = 0.0f;
			mOnFinishMovement = false;
		}
		
		public virtual void Update(float dt)
		{
			// Position is computed before the time advances, so the final position is reached one
			// call after the finished flag is set.
			mX = mInitX + (mDistanceX * mCurrentTime);
			mY = mInitY + (mDistanceY * mCurrentTime);
			mZ = mInitZ + (mDistanceZ * mCurrentTime);
			
			if(!mOnFinishMovement)
			{
				mCurrentTime += (mTimerSpeed * dt);
				// The end check uses NMovement2.DEFAULT_TIME, which equals this class's own
				// constant of 1.0.
				if(mCurrentTime >= NMovement2.DEFAULT_TIME)
				{
					mCurrentTime = NMovement2.DEFAULT_TIME;
					mOnFinishMovement = true;
				}
			}
			else
			{
				// Runs again on every later Update until Free nulls the callback.
				if(mOnFinish != null)
					mOnFinish(this);
			}
		}
		
		public virtual void Free()
		{
			mOnFinish = null;
		}
	}
}
