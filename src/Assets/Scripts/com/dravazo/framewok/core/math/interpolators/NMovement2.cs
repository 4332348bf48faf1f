/*
 * Moves a 2D point along a straight line from a start position to an end position while a
 * normalized time runs from 0 to 1. The constructor stores the callback and calls Initialize,
 * which caches the per-axis distance. Each Update places the point at start plus distance times
 * time, then advances time by TimerSpeed times dt. Once time reaches 1, later Update calls invoke
 * the finish callback.
 */
namespace Assets.Scripts.com.dravazo.framewok.core.math.interpolators
{
    using UnityEngine;
    using System;

	public class NMovement2
	{
		public const float DEFAULT_TIME = 1.0f;
		public const float DEFAULT_TIMER_SPEED = 0.001f;
		
		protected float mX;
		protected float mY;
		protected float mInitX;
		protected float mInitY;
		protected float mFinalX;
		protected float mFinalY;
		
		protected float mDistanceX;
		protected float mDistanceY;
		protected float mCurrentTime;
		protected float mTimerSpeed;
		
		protected bool mOnFinishMovement;
		protected Action<NMovement2> mOnFinish;
		
		public NMovement2(Action<NMovement2> onFinish, float initX, float initY, float finalX, float finalY)
		{
			mOnFinish = onFinish;
			Initialize(initX, initY, finalX, finalY);
		}
		
		/// <summary>
		/// Setting the start does not recompute mDistanceX, so the end point becomes the new start
		/// plus the original distance.
		/// </summary>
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
		
		public virtual float FinalX
		{
			get { return mFinalX; }
		}
		
		public virtual float FinalY
		{
			get { return mFinalY; }
		}
		
		public virtual float X
		{
			get { return mX; }
		}
		
		public virtual float Y
		{
			get { return mY; }
		}
		
		public virtual float CurrentTime
		{
			get { return mCurrentTime; }
			// Clamps to [0, DEFAULT_TIME], so -0.5 becomes 0 and 2 becomes 1; the finished flag is
			// left unchanged.
			set
			{
				value = (value < 0.0f) ? 0.0f : value;
				value = (value > NMovement2.DEFAULT_TIME) ? NMovement2.DEFAULT_TIME : value;
				mCurrentTime = value;
			}
		}
		
		public virtual float TimerSpeed
		{
			get { return mTimerSpeed; }
			set { mTimerSpeed = value; }
		}
		
		protected virtual void Initialize(float initX, float initY, float finalX, float finalY)
		{
			mX = mInitX = initX;
			mY = mInitY = initY;
			mFinalX = finalX;
			mFinalY = finalY;
			
			mDistanceX = mFinalX - mInitX;
			mDistanceY = mFinalY - mInitY;
			
			mCurrentTime = 0.0f;
			mTimerSpeed = 0.1f;
			mOnFinishMovement = false;
		}
		
		/// <summary>
		/// Keeps TimerSpeed and the callback, so the movement replays at the same speed.
		/// </summary>
		public virtual void Reset()
		{
			mX = mInitX;
			mY = mInitY;
			mCurrentTime = 0.0f;
			mOnFinishMovement = false;
		}
		
		public virtual void Update(float dt)
		{
			// Uses the time from before this call's advance, so the position trails by one step;
			// with TimerSpeed 0.1 and dt 1, the first call yields the start, and the end point
			// appears only on the call after time is clamped to 1.
			mX = mInitX + (mDistanceX * mCurrentTime);
			mY = mInitY + (mDistanceY * mCurrentTime);
			
			if(!mOnFinishMovement)
			{
				mCurrentTime += (mTimerSpeed * dt);
				if(mCurrentTime >= NMovement2.DEFAULT_TIME)
				{
					mCurrentTime = NMovement2.DEFAULT_TIME;
					mOnFinishMovement = true;
				}
			}
			else
			{
				// Runs on every Update after finishing, not once; Free clears the callback to stop
				// it.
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
