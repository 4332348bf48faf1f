using System;
using Assets.Scripts.com.dravazo.framework.utils.system.callbackTimer;
using Assets.Scripts.com.dravazo.framewok.core.events;
using UnityEngine;


namespace Assets.Scripts.com.dravazo.framewok.components.behaviours
{
	/// <summary>
	/// <para>NBehaviour_AlphaIterator:</para>
	/// <para> Behaviour component which play a repeated alpha pattern </para>
	/// <para> Cycle: </para>
	/// <para> [WAIT_ALPHA_NO_ALPHA] => UP [INCREMENTING_ALPHA] => WAIT [WAIT_ALPHA_FULL_ALPHA] => DOWN [DECREMENT_ALPHA] => WAIT [WAIT_ALPHA_NO_ALPHA] => ... </para>
	/// </summary>
	public class NBehaviour_AlphaIterator : MonoBehaviour 
	{	
		// ------------------------------------------------------------------
		// Constants
		// ------------------------------------------------------------------
		private const float DEFAULT_ALPHA_SPEED_UP		= 1.0f;
		private const float DEFAULT_ALPHA_SPEED_DOWN 	= 1.0f;
		private const int DEFAULT_TIME_MS	 			= 1000;
		private const int DEFAULT_WAIT_TIME_MS	 		= 1000;

		/// <summary>
		/// This limit is not used in the code shown; the alpha is clamped with literal 1 and 0
		/// instead.
		/// </summary>
		private const float ColorLimit					= 1.0f;



		// ------------------------------------------------------------------
		// Events
		// ------------------------------------------------------------------
		/// <summary>
		/// Indicates the callback for alpha events
		/// </summary>
		/// <param name="behaviour"> EnumNB_AlphaIterator state </param>
		/// <param name="instance"> Alpha Iterator instance</param>
		public delegate void CallbackFunction(EnumNB_AlphaIterator behaviour, NBehaviour_AlphaIterator instance);
		/// <summary>
		/// Dispatched when the alpha in 1
		/// </summary>
		private event CallbackFunction mOnUp;
		/// <summary>
		/// Dispatched when the alpha in 0
		/// </summary>
		private event CallbackFunction mOnDown;

		/// <summary>
		/// Fired once, when the first wait ends, before the state moves to BEV_UP.
		/// </summary>
		private event CallbackFunction mOnInitialWaitTime;

		

		// ------------------------------------------------------------------
		// Attributes
		// ------------------------------------------------------------------
		/// <summary> Multiplication as velocity </summary>
		public float AlphaSpeed_Up 				= DEFAULT_ALPHA_SPEED_UP;
		/// <summary>Multiplication as velocity</summary>
		public float AlphaSpeed_Down			= DEFAULT_ALPHA_SPEED_DOWN;
		/// <summary> Milliseconds for wait loop when alpha is 0 </summary>
		public int WaitTime_InMS_NoAlpha 		= DEFAULT_WAIT_TIME_MS;
		/// <summary> Milliseconds for wait loop when alpha is 1 </summary>
		public int WaitTime_InMS_FullAlpha 		= DEFAULT_WAIT_TIME_MS;
		/// <summary>
		/// Number between 0 until 1 where: 1: OPACITY, 0: TRANSPARENCY
		/// </summary>
		[Range(0.0f,1.0f)] public float InitialAlpha;
		/// <summary> Milliseconds for start the loop of alpha </summary>
		public int InitialWaitTime				= DEFAULT_WAIT_TIME_MS;

		/// <summary> Current alpha loop state</summary>
		private EnumNB_AlphaIterator mCurrentState;
		/// <summary> Current alpha</summary>
		private float mCurrentAlpha;
		/// <summary> Current component which the alpha will be applied</summary>
		private EnumNB_AI_Components mCurrentComponent;
		/// <summary> Sprite renderer component </summary>
		private SpriteRenderer mSpriteRenderer;
		/// <summary> Text mesh component</summary>
		private TextMesh mTextMesh;
		/// <summary> Timer for wait </summary>
		private NInterval<EnumNB_AlphaIterator> mITimer;



		// ------------------------------------------------------------------
		// MonoBehaviour Functions
		// ------------------------------------------------------------------
		// Use this for initialization
		void Start () 
		{
			//Initial config
			mCurrentAlpha 	= InitialAlpha;
			mCurrentState 	= EnumNB_AlphaIterator.BEV_INITIAL_WAIT;
			// The first timer moves the state to BEV_UP when it ends. Until then alpha stays at
			// InitialAlpha.
			mITimer 		= new NInterval<EnumNB_AlphaIterator>(InitialWaitTime, 0, EnumNB_AlphaIterator.BEV_UP);
			mITimer.AddEventListener(NIntervalEvent.END_INTERVAL, OnEndTimer);
			
			//Search a component for applies alpha
			var sprtRenderer 	= gameObject.GetComponent<SpriteRenderer>();
			var txtMesh 		= gameObject.GetComponent<TextMesh>();
			if(sprtRenderer != null)//If sprite found
			{
				mCurrentComponent 	= EnumNB_AI_Components.CP_SpriteRenderer;
				mSpriteRenderer 	= sprtRenderer;
			}
			// When both components exist, the TextMesh is checked second and wins.
			if(txtMesh != null) 	//If text found
			{
				mCurrentComponent 	= EnumNB_AI_Components.CP_TextMesh;
				mTextMesh 			= txtMesh;
			}
		}


		/// <summary>
		/// Register a callback to a specified event
		/// </summary>
		/// <param name="behaviour">specified state</param>
		/// <param name="target">callback to notify</param>
		public void AddEventListener(EnumNB_AlphaIterator behaviour, CallbackFunction target)
		{
			switch(behaviour)
			{
			case EnumNB_AlphaIterator.BEV_UP: 				mOnUp += target; break;
			case EnumNB_AlphaIterator.BEV_DOWN: 			mOnDown += target; break;
			case EnumNB_AlphaIterator.BEV_INITIAL_WAIT: 	mOnInitialWaitTime += target; break;
			}
		}


		/// <summary>
		/// Remove a callback to a specified event
		/// </summary>
		/// <param name="behaviour">specified state</param>
		/// <param name="target">callback to not notify</param>
		public void RemoveEventListener(EnumNB_AlphaIterator behaviour, CallbackFunction target)
		{
			switch(behaviour)
			{
			case EnumNB_AlphaIterator.BEV_UP: 				mOnUp -= target; break;
			case EnumNB_AlphaIterator.BEV_DOWN: 			mOnDown -= target; break;
			case EnumNB_AlphaIterator.BEV_INITIAL_WAIT: 	mOnInitialWaitTime -= target; break;
			}
		}

		/// <summary>
		/// Reset the alpha iterator to a specified state
		/// </summary>
		/// <param name="state"> </param>
		private void ResetStateTo(EnumNB_AlphaIterator state)
		{
			mCurrentState = state;
		}


		/// <summary>
		/// Callback for when the timer ends
		/// </summary>
		/// <param name="iEvent"></param>
		/// <param name="argument"></param>
		private void OnEndTimer(NIntervalEvent iEvent, EnumNB_AlphaIterator argument)
		{
			// The check reads the state before ResetStateTo changes it, so this only fires for the
			// first wait.
			if(mCurrentState == EnumNB_AlphaIterator.BEV_INITIAL_WAIT)
			if(mOnInitialWaitTime != null)	mOnInitialWaitTime(EnumNB_AlphaIterator.BEV_INITIAL_WAIT, this);

			// Each timer is used once and freed when it ends; Update makes a new one at every
			// alpha limit.
			if(mITimer != null) mITimer.Free();
            mITimer = null;
			ResetStateTo(argument);
		}

		
		// ------------------------------------------------------------------
		// Update
		// ------------------------------------------------------------------
		void Update () 
		{
			//Get time
			float dt = Time.deltaTime;
			
			//Update timer
			if(mITimer != null)				mITimer.Update(dt);

			//Alpha states
			switch(mCurrentState)
			{	// ------------------- UP -------------------> (Alpha += alpha_speed)
			case EnumNB_AlphaIterator.BEV_UP:

				// The speed is in alpha per second: 1.0 goes from 0 to 1 in one second.
				mCurrentAlpha += AlphaSpeed_Up * dt;
				if(mCurrentAlpha >= 1.0f)
				{
					mCurrentAlpha = 1.0f;
					mITimer = new NInterval<EnumNB_AlphaIterator>(WaitTime_InMS_FullAlpha, 0, EnumNB_AlphaIterator.BEV_DOWN);
					mITimer.AddEventListener(NIntervalEvent.END_INTERVAL, OnEndTimer);
					// BEV_WAIT is not handled by the state switch, so the alpha stays fixed until
					// the timer sets the next state.
					ResetStateTo(EnumNB_AlphaIterator.BEV_WAIT);
					
					if(mOnUp != null)	mOnUp(EnumNB_AlphaIterator.BEV_UP, this);
				}
				break;
				// ------------------- DOWN -------------->(Alpha -= alpha_speed)
			case EnumNB_AlphaIterator.BEV_DOWN:
				
				mCurrentAlpha -= AlphaSpeed_Down * dt;
				if(mCurrentAlpha <= 0.0f)
				{
					mCurrentAlpha = 0.0f;
					mITimer = new NInterval<EnumNB_AlphaIterator>(WaitTime_InMS_NoAlpha, 0, EnumNB_AlphaIterator.BEV_UP);
					mITimer.AddEventListener(NIntervalEvent.END_INTERVAL, OnEndTimer);
					ResetStateTo(EnumNB_AlphaIterator.BEV_WAIT);

					if(mOnDown != null)	mOnDown(EnumNB_AlphaIterator.BEV_DOWN, this);
				}
				break;
			}
			
			//Apply alpha into selected component
			switch(mCurrentComponent)
			{
			case EnumNB_AI_Components.CP_SpriteRenderer:

				Color spriteCurrentColor 	= mSpriteRenderer.color;
				spriteCurrentColor.a 		= mCurrentAlpha;
				mSpriteRenderer.color 		= spriteCurrentColor;

				break;
			case EnumNB_AI_Components.CP_TextMesh:

				Color textCurrentColor 		= mTextMesh.color;
				textCurrentColor.a 			= mCurrentAlpha;
				mTextMesh.color 			= textCurrentColor;

				break;
			}
		}
	}
}
