using System;
using Assets.Scripts.com.dravazo.framewok.components.behaviours.data;
using Assets.Scripts.com.dravazo.framewok.core.math;
using UnityEngine;


namespace Assets.Scripts.com.dravazo.framewok.components.behaviours
{
	/// <summary>
	/// <para>NBehaviour_Earthquake:</para>
	/// </summary>
	public class NBehaviour_Earthquake : MonoBehaviour 
	{	
		// ------------------------------------------------------------------
		// Constants
		// ------------------------------------------------------------------
		private const float MaxIntensityDefault 	= 1.0f;
		private const float FactorSpeedDefault		= 1.0f;
		private const float EarthquakeTimeDefault 	= 1.5f;	



		// ------------------------------------------------------------------
		// Events
		// ------------------------------------------------------------------
		/// <summary>
		/// Indicates the callback for earthquake events
		/// </summary>
		/// <param name="behaviour"> Behaviour state </param>
		/// <param name="instance"> Earthquake instance</param>
		public delegate void CallbackFunction(EnumNBehaviourComponent behaviour, NBehaviour_Earthquake instance);
		/// <summary>
		/// Dispatched when the earthquake starts
		/// </summary>
		private event CallbackFunction mOnStart;
		/// <summary>
		/// Dispatched when the earthquake ends
		/// </summary>
		private event CallbackFunction mOnEnd;


		
		// ------------------------------------------------------------------
		// Attributes
		// ------------------------------------------------------------------
		/// <summary>
		/// Maximum distance movement to right & left
		/// </summary>
		public float MaxIntensityX 						= MaxIntensityDefault;
		/// <summary>
		/// Maximum distance movement to up & down
		/// </summary>
		public float MaxIntensityY						= MaxIntensityDefault;
		/// <summary>
		/// A velocity movevement
		/// </summary>
		public float FactorSpeed 						= FactorSpeedDefault;
		/// <summary>
		/// Time to finish the earthquake
		/// </summary>
		public float EarthquakeTimeLimit				= EarthquakeTimeDefault;
		/// <summary>
		/// Count the elapsed time
		/// </summary>
		private float mEarthquakeTimeCounter;
		/// <summary>
		/// A velocity
		/// </summary>
		private float mFactorAngularVelocity;
		/// <summary>
		/// Initial X position in world
		/// </summary>
		private float mGOInitX, mGOInitY;
		/// <summary>
		/// A flag for active the earthquake effect
		/// </summary>
		private bool mCanPlay;
		/// <summary>
		/// Flag when the earthquake is finished
		/// </summary>
		private bool mFinished;
		/// <summary>
		/// A transform cache
		/// </summary>
		private Transform mTransform;


		// ------------------------------------------------------------------
		// Properties
		// ------------------------------------------------------------------
		/// <summary>
		/// X local position
		/// </summary>
		public float X
		{
			set{ Vector3 position = mTransform.localPosition; position.x = value; mTransform.localPosition = position; }
			get{ return mTransform.localPosition.x;}
		}
		/// <summary>
		/// Y local position
		/// </summary>
		public float Y
		{
			set{ Vector3 position = mTransform.localPosition; position.y = value; mTransform.localPosition = position; }
			get{ return mTransform.localPosition.y;}
		}


		// ------------------------------------------------------------------
		// MonoBehaviour Functions
		// ------------------------------------------------------------------
		void Start () 
		{
			//Rapid access
			mTransform = gameObject.transform;
			mGOInitX = X;
			mGOInitY = Y;

			//Init flags
			mCanPlay = false;
			mFinished = false;
			mEarthquakeTimeCounter = 0.0f;
			mFactorAngularVelocity = 0.0f;
		}


		/// <summary>
		/// Register a callback to a specified event
		/// </summary>
		/// <param name="behaviour">specified state</param>
		/// <param name="target">callback to notify</param>
		public void AddEventListener(EnumNBehaviourComponent behaviour, CallbackFunction target)
		{
			switch(behaviour)
			{
			case EnumNBehaviourComponent.Start: 				mOnStart += target; break;
			case EnumNBehaviourComponent.End: 					mOnEnd += target; break;
			}
		}


		/// <summary>
		/// Remove a callback to a specified event
		/// </summary>
		/// <param name="behaviour">specified state</param>
		/// <param name="target">callback to not notify</param>
		public void RemoveEventListener(EnumNBehaviourComponent behaviour, CallbackFunction target)
		{
			switch(behaviour)
			{
			case EnumNBehaviourComponent.Start: 				mOnStart -= target; break;
			case EnumNBehaviourComponent.End: 					mOnEnd -= target; break;
			}
		}

		/// <summary>
		/// Start the earthquake
		/// </summary>
		public void StartEarthquake()
		{
			// The rest position is read again here, so moving the object between shakes is kept;
			// a shake still running keeps its rest position, not the shaken one.
			if(!mCanPlay)
			{
				mGOInitX = X;
				mGOInitY = Y;
			}
			mCanPlay = true;
			mFinished = false;
			mEarthquakeTimeCounter = 0.0f;
			mFactorAngularVelocity = 0.0f;
			if(mOnStart != null)				mOnStart(EnumNBehaviourComponent.Start, this);
		}

		// ------------------------------------------------------------------
		// Update
		// ------------------------------------------------------------------
		void Update () 
		{
			float dt = Time.deltaTime;

			if(mCanPlay)
			{
				if(!mFinished) //If the earthquake is not finished
				{
					// The angle grows by FactorSpeed per second. Cos and sin of it trace a circle,
					// and the random radius each axis gets every frame makes the path jitter.
					mFactorAngularVelocity += FactorSpeed * dt; //To adobate a curve

					//Mix two forces (because I want a random effect) in a factor angular velocity for earthquake
					X = mGOInitX + (float)Math.Cos(mFactorAngularVelocity) * (NMath.Random(0.0f, MaxIntensityX));
					Y = mGOInitY + (float)Math.Sin(mFactorAngularVelocity) * (NMath.Random(0.0f, MaxIntensityY));
					

					//Manage time counter & finish
					if(mEarthquakeTimeCounter + dt > EarthquakeTimeLimit) {
						mEarthquakeTimeCounter = 0.0f; 
						mFinished = true;
					}
					else 
					{
						mEarthquakeTimeCounter += dt;
					}
				}
				else //If it's finished
				{
					// The end event comes one frame after the last shake step, once the position
					// is back at rest.
					mCanPlay = false;
					X = mGOInitX;
					Y = mGOInitY;
					if(mOnEnd != null)					mOnEnd(EnumNBehaviourComponent.End, this);
				}
			}
		}

	}
}
