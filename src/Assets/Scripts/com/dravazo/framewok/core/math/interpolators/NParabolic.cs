namespace Assets.Scripts.com.dravazo.framewok.core.math.interpolators
{
    using System;
    using UnityEngine;

	/// <summary>
	/// Arc that starts at the init point and lands exactly on the final point at time 1. Y gets a
	/// constant acceleration on top of a straight X move.
	/// </summary>
	public class NParabolic : NMovement2
	{
		public const float DEFAULT_GRAVITY = 9.8f;
		public const float DEFAULT_GRAVITY_FACTOR = 100.0f;
    
		private float mOldX, mOldY;
		private float mVX, mVY; // Velocity vector
		private float mGravity;
		private float mDistance;
		private float mAngle;
        
    	/**
     	 * @param onFinish	Event callback
    	 * @param initX		Float, its a initial X value for X axis
    	 * @param initY		Float, its a initial Y value for Y axis
    	 * @param finalX		Float, its a final X value for X axis
    	 * @param finalY		Float, its a final Y value for Y axis
    	 * @param gravity	Float
    	 */
  	   public NParabolic (Action<NMovement2> onFinish, float initX, float initY, float finalX, float finalY, float gravity) : 
	   	   base(onFinish, initX, initY, finalX, finalY)
        {
            // The caller's gravity is scaled by 100, so 9.8 becomes 980 units per time squared.
            mGravity = gravity * NParabolic.DEFAULT_GRAVITY_FACTOR;
            // Straight-line distance between the endpoints, not the length of the arc.
            mDistance = Mathf.Sqrt((mDistanceX * mDistanceX) + (mDistanceY * mDistanceY));
			mVX = mDistanceX / NMovement3.DEFAULT_TIME;
			// vY is picked so that initY + vY + g/2 = finalY at t = 1. With no height change and g
			// = 980, vY = -490, and the turning point at t = 0.5 is 122.5 units below the start.
			mVY = (mDistanceY - mGravity * NMovement3.DEFAULT_TIME * NMovement3.DEFAULT_TIME/2.0f)/NMovement3.DEFAULT_TIME;
        }
		
		public float Angle { get { return mAngle; } }
		public float Distance { get { return mDistance; } }
		public float Gravity { get { return mGravity; } }
        
		public override void Update(float dt)
		{
			mX = mInitX + (mCurrentTime * mVX);
			mY = mInitY + (mCurrentTime * mVY) + (((mGravity * mCurrentTime * mCurrentTime)/2.0f));
			 
			// Compute angle (to rotate graphics easily)
			float dx = mX - mOldX;  // delta X, horizontal sum
			float dy = mY - mOldY;  // delta Y, vertical sum
			// In radians, measured along the step since the previous Update. On the first call the
			// previous point is still (0, 0).
			mAngle = Mathf.Atan2(dy, dx);
			mOldX = mX;
			mOldY = mY;
			 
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
				if(mOnFinish != null)
					mOnFinish(this);
			}
		}
   }
}
