/*
 * Spirals a 2D point inward to a centre point (InitX, InitY) over normalized time 0 to 1. The
 * radius shrinks linearly to zero while the angle sweeps the given number of full turns. An
 * optional offset fades out at the same rate. The finish callback fires once, when time hits 1.
 */
namespace Assets.Scripts.com.dravazo.framewok.core.math.interpolators
{
    using UnityEngine;
    using System;

	public class NSpiralMovement2 : NMovement2
	{
		private float mAngularFactor;
		private float mNumberOfTurns;
		private float mRadius;
		
		private float mOffsetX;
		private float mOffsetY;
		
	    /// <summary>
	    /// The end point passed to the base is (0, 0), and this Update does not use the inherited
	    /// distances.
	    /// </summary>
	    public NSpiralMovement2(Action<NMovement2> onFinish, float ix, float iy, float num_of_turns, float radius) : base(onFinish, ix, iy, 0.0f, 0.0f)
	    {
			mRadius = radius;
			mNumberOfTurns = num_of_turns;
			mAngularFactor = mNumberOfTurns * Mathf.PI * 2.0f;
			
			mOffsetX = 0;
			mOffsetY = 0;
	    } 
	    
	    /// <summary>
	    /// Replaces any earlier offset rather than adding to it; the offset shrinks to zero by the
	    /// end.
	    /// </summary>
	    public void AddOffsetPosition(float offsetX, float offsetY)
	    {
			mOffsetX = offsetX;
			mOffsetY = offsetY;
	    }
	    
	    public override void Update(float dt)
	    {
	    	if(!mOnFinishMovement)
			{
				mCurrentTime += (mTimerSpeed * dt);
				
				mCurrentTime = (mCurrentTime >= NMovement2.DEFAULT_TIME)? NMovement2.DEFAULT_TIME : mCurrentTime;

				// Example: 2 turns, radius 5 and time 0.5 give angle 2π and radius 2.5, so X =
				// InitX + 2.5 + offsetX * 0.5 and Y = InitY + offsetY * 0.5.
				float angle = mAngularFactor * mCurrentTime;
				float opo = mRadius * (1-mCurrentTime);
				mX = (mInitX + Mathf.Cos(angle) * opo) + mOffsetX * (1-mCurrentTime);
				mY = (mInitY + Mathf.Sin(angle) * opo) + mOffsetY * (1-mCurrentTime);
			
				// At time 1 the shrinking radius and offset are zero, so the point rests exactly
				// on (InitX, InitY).
				if(mCurrentTime >= NMovement2.DEFAULT_TIME)
				{
					mOnFinishMovement = true;
					if(mOnFinish != null)
						mOnFinish(this);
				}
			}
	    }
	}
}
