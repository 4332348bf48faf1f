using UnityEngine;


namespace Assets.Scripts.com.dravazo.framewok.components.animation
{
	/// <summary>
	/// <para>NAnimationController:</para>
	/// </summary>
	public class NAnimationController : MonoBehaviour 
	{	
		// ------------------------------------------------------------------
		// Events
		// ------------------------------------------------------------------
		/// <summary>
		/// Indicates the callback for animation events
		/// </summary>
		/// <param name="animationState"> Animation state </param>
		/// <param name="animation"> Animation's name </param>
		public delegate void CallbackFunction(NEnumAnimationState animationState, string animation);
		/// <summary>
		/// Dispatched when the animation ends
		/// </summary>
		private event CallbackFunction mOnAnimationEnd;
		/// <summary>
		/// Dispatched when the animation is entered
		/// </summary>
		private event CallbackFunction mOnAnimationEntered;


		
		// ------------------------------------------------------------------
		// Attributes
		// ------------------------------------------------------------------
		/// <summary>
		/// Animator instance
		/// </summary>
		private Animator mAnimator;
		/// <summary>
		/// current animation state
		/// </summary>
		private string mCurrenState;
		/// <summary>
		/// Useful flag, it skip a frame
		/// </summary>
		private bool mSkipAFrameWhenGotoState;
		/// <summary>
		/// To allow pause playback
		/// </summary>
		private float mTemp_PlaybackTime;
		/// <summary>
		/// Flag for pause
		/// </summary>
		private bool mIsPause;


		// ------------------------------------------------------------------
		// Properties
		// ------------------------------------------------------------------
		/// <summary>
		/// The current animation state
		/// </summary>
		public string CurrentState
		{
			get{ return mCurrenState; }
		}



		// ------------------------------------------------------------------
		// MonoBehaviour Functions
		// ------------------------------------------------------------------
		// Use this for initialization
		void Start () 
		{
			mAnimator = GetComponent<Animator>();
			mSkipAFrameWhenGotoState = false;
		}

		/// <summary>
		/// Next frame play another animation state
		/// </summary>
		/// <param name="animationName"> Animation's name</param>
		public void GotoState(string animationName)
		{
			//Notify event
			var changed = (mCurrenState != animationName);

			// The entered event fires only when the name differs from the last state, but the
			// state is always replayed.
			mCurrenState = animationName; 
			mAnimator = mAnimator ?? GetComponent<Animator >();
			mAnimator.Play(mCurrenState);
			// Makes the next Update skip its end check, because the clip info can still show the
			// old clip in the frame the Play call is made.
			mSkipAFrameWhenGotoState = true;

			//Notify event
			if(changed)
			if(mOnAnimationEntered != null) mOnAnimationEntered(NEnumAnimationState.OnAnimationEntered, animationName);
		}

		/// <summary>
		/// Register a callback to a specified event
		/// </summary>
		/// <param name="animationState">specified state</param>
		/// <param name="target">callback to notify</param>
		public void AddEventListener(NEnumAnimationState animationState, CallbackFunction target)
		{
			switch(animationState)
			{
			case NEnumAnimationState.OnAnimationEnd: mOnAnimationEnd += target; break;
			case NEnumAnimationState.OnAnimationEntered: mOnAnimationEntered += target; break;
			}
		}

		/// <summary>
		/// Remove a callback to a specified event
		/// </summary>
		/// <param name="animationState">specified state</param>
		/// <param name="target">callback to not notify</param>
		public void RemoveEventListener(NEnumAnimationState animationState, CallbackFunction target)
		{
			switch(animationState)
			{
			case NEnumAnimationState.OnAnimationEnd: mOnAnimationEnd -= target; break;
			case NEnumAnimationState.OnAnimationEntered: mOnAnimationEntered -= target; break;
			}
		}

		/// <summary>
		/// Pause the animation
		/// </summary>
		public void Pause()
		{
			if(!mIsPause)
			{ 
				mIsPause = true;
				// The speed is saved before it is set to 0, so Resume can put it back. Calling
				// Pause twice keeps the first saved speed.
				mTemp_PlaybackTime = mAnimator.speed;
				mAnimator.speed = 0;
			}
		}

		/// <summary>
		/// Resume the animation
		/// </summary>
		public void Resume()
		{
			if(mIsPause)
			{
				mIsPause = false;
				mAnimator.speed = mTemp_PlaybackTime;
			}
		}
		
		/// <summary>
		/// The frame comes from the state's normalized time: at 30 fps, a 2 s clip has 60 frames,
		/// and a normalized time of 0.5 gives frame 30.
		/// </summary>
		public int CurrentFrame{
			get{
				var frame = 0;
				var clipInfo = mAnimator.GetCurrentAnimatorClipInfo(0);
				if(clipInfo.Length > 0){
					var myAnimatorClip = clipInfo[0];
					var myAnimationClip = myAnimatorClip.clip;
					var totalFrames = myAnimationClip.frameRate*myAnimationClip.length;
					frame = (int)(mAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime*totalFrames);
				}
				return frame;
			}
			set {
				var clipInfo = mAnimator.GetCurrentAnimatorClipInfo(0);
				if(clipInfo.Length>0){
					var myAnimatorClip = clipInfo[0];
					var myAnimationClip = myAnimatorClip.clip;
					var frame = value;
					var totalFrames = myAnimationClip.frameRate*myAnimationClip.length;
					// This is a fraction of the clip's total frames: frame 30 of 60 gives 0.5, the
					// normalized time passed to Play.
					var percent = frame/totalFrames;
					mAnimator.Play(mCurrenState,-1,percent);
				}
			}
		}
		
		// ------------------------------------------------------------------
		// Update
		// ------------------------------------------------------------------
		void Update () 
		{
			if(mSkipAFrameWhenGotoState)
			{
				mSkipAFrameWhenGotoState = false;
				return;
			}

			//End animation
			AnimatorClipInfo[] info = mAnimator.GetCurrentAnimatorClipInfo(0);
			if(info.Length > 0)
			{
				AnimatorClipInfo currentInfo = info[0];
				AnimationClip clip = currentInfo.clip;
				string clip_name = clip.name;
				// A clip on layer 0 with a name that differs from the tracked state means the
				// Animator moved on by itself. That is reported as the old state ending and the
				// new one being entered, in that order.
				if(mCurrenState != clip_name)
				{
					if(mOnAnimationEnd != null) mOnAnimationEnd(NEnumAnimationState.OnAnimationEnd, mCurrenState);
					
					mCurrenState = clip_name;

					if(mOnAnimationEntered != null) mOnAnimationEntered(NEnumAnimationState.OnAnimationEntered, mCurrenState);
				}
			}
		}
		
		// ------------------------------------------------------------------
		// Deallocate
		// ------------------------------------------------------------------
		void OnDestroy()
		{	
			mAnimator 					= null;
			mCurrenState				= null;
			mOnAnimationEnd 			= null;
			mOnAnimationEntered 		= null;
		}
	}
}
