/*
 * Shows the question text of a normal question. It instantiates a prefab under the minigame's
 * object, places and wraps the text for the screen, and runs a timer-and-animation cycle.
 * Initialize sets the text and starts a timer that plays the appear animation, which chains into
 * the show state. MakeDisappear starts a 500 delay that plays the disappear animation, which
 * chains into the hide state and notifies the minigame. Update must be called every frame to
 * advance the text field and the timer.
 */
using System;
using UnityEngine;

using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.core.kernel;
using Assets.Scripts.com.dravazo.framewok.gui_components;
using Assets.Scripts.com.dravazo.framewok.components.animation;
using Assets.Scripts.com.dravazo.framewok.core.events;
using Assets.Scripts.com.dravazo.framework.utils.system.callbackTimer;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
using Assets.Scripts.com.dravazo.framewok.core.math;

using Scripts.com.game.trivia_engine.configuration;

namespace Scripts.com.game.trivia_engine.minigames.normal
{
	public class TV_NQM_Question
	{
		private const string M_GO_PARENT = "GOP_Question";
		
		private GameObject mPFabGameObject;
		private GameObject mGOP_Parent;
		private GameObject mGO_Question;
		private TextMesh mTextMesh;
		private NTextfield mTextfield_Question;
		private NAnimationController mAnimationController;
		private TV_NormalQuestionMinigame mMinigame;
		private NInterval<EnumTV_QuestionState> mITimer;	
		
		public TV_NQM_Question( TV_NormalQuestionMinigame minigame , string prefabPath )
		{
			mMinigame = minigame;
		
			mPFabGameObject = WrapperReference.InstantiatePreFab(prefabPath);
			
			NUnityUtils.SetGameobjectParent(
							mMinigame.GameObject,
							mPFabGameObject);
			
			mGOP_Parent = NUnityUtils.GetChildFromParent(mPFabGameObject , M_GO_PARENT);
			mGO_Question = NUnityUtils.GetFirstChildFromParentWithComponents(
				mGOP_Parent , new Type[]{typeof(TextMesh)} );
			mTextMesh = mGO_Question.GetComponent<TextMesh>();				
			
			Vector3 left_bottom = Vector3.zero;
			Vector3 top_right = Vector3.zero;
			
			// Uses the first camera in Camera.allCameras to find the screen corners. The text
			// starts at 90% of the left edge, for example x = -2.7 when the left edge is at -3.
			NUnityUtils.ComputeResponsiveScreenPoints(Camera.allCameras[0] , out left_bottom , out top_right);
			Vector3 local_position = mGO_Question.transform.localPosition;
			local_position.x = left_bottom.x * 0.9f ;
			mGO_Question.transform.localPosition = local_position;
			
			mTextfield_Question = new NTextfield(mGO_Question);
			// The wrap width is the screen width less a 0.3 margin on each side. With LeftBottom.x
			// of -3 it is (3 - 0.3) * 2 = 5.4.
			mTextfield_Question.WrapTextOffset = ( NMath.Abs(mMinigame.Responsive_LeftBottom.x ) - 0.3f ) * 2.0f ;

			mAnimationController = mGOP_Parent.GetComponent<NAnimationController>();
			// The question starts hidden until the Init timer ends.
			mAnimationController.GotoState("Anim_Question_Hide");
			mAnimationController.AddEventListener( NEnumAnimationState.OnAnimationEnd , OnEndAnimation );
		}
		
		public float X
		{
			get 
			{
				return mPFabGameObject.transform.localPosition.x;
			}
			set
			{
				Vector3 v = mPFabGameObject.transform.localPosition;
				v.x = value;
				mPFabGameObject.transform.localPosition = v;
			}
		}
		public float Y
		{
			get 
			{
				return mPFabGameObject.transform.localPosition.y;
			}
			set
			{
				Vector3 v = mPFabGameObject.transform.localPosition;
				v.y = value;
				mPFabGameObject.transform.localPosition = v;
			}
		}
		
		public void Initialize( ref dtTV_Question question , int startTime )
		{
			mTextfield_Question.Text = question.Question;//IL: No es necesario hacer un wrap text pues debe ser diseñado de modo que solo tenga 1 o dos lineas
			
			// startTime delays the appear animation. OnEndInterval frees this timer when it ends.
			mITimer = new NInterval<EnumTV_QuestionState>( startTime , 0 , EnumTV_QuestionState.Init );
			mITimer.AddEventListener(NIntervalEvent.END_INTERVAL , OnEndInterval);
		}
		
		private void OnEndInterval( NIntervalEvent iEvent , EnumTV_QuestionState argument)
		{
            // Clears the finished timer before acting, so Update stops ticking it and
            // MakeDisappear can set a new one.
            if (mITimer != null)
            {
                mITimer.Free();
            }
			
			mITimer = null;
			switch( argument )
			{
				case EnumTV_QuestionState.Init:
					mAnimationController.GotoState("Anim_Question_Appear");				
				break;
				case EnumTV_QuestionState.Disappear:
					mAnimationController.GotoState("Anim_Question_Disappear");				
				break;
			}
		}
		
		private void OnEndAnimation( NEnumAnimationState aEvent , string animation )
		{
			switch ( animation )
			{
				case "Anim_Question_Appear":
					mAnimationController.GotoState("Anim_Question_Show");				
				break;
				
				case "Anim_Question_Disappear":
					mAnimationController.GotoState("Anim_Question_Hide");	
                    // Notifies the minigame only after the hide state is set, the same call the
                    // answer buttons make when they leave.
                    mMinigame.DissapearTransitionObject();
				break;
			}
		}
		
		public void MakeDisappear()
		{
			mITimer = new NInterval<EnumTV_QuestionState>(
				500 ,
				0 , 
				EnumTV_QuestionState.Disappear);
			mITimer.AddEventListener(NIntervalEvent.END_INTERVAL , OnEndInterval);	
		}
	
		public void Update( float dt )
		{
			mTextfield_Question.Update(dt);
			
			if ( mITimer != null ) 
			{
				mITimer.Update(dt);
			}
		}
		
		/// <summary>
		/// Frees the timer and drops references. The prefab object is not destroyed here.
		/// </summary>
		public void Free ()
		{
			if ( mITimer != null ) 
			{
				mITimer.Free();				
			}
			
			mPFabGameObject = null;
			mGOP_Parent = null;
			mGO_Question = null;
			mTextMesh = null;
			
			mAnimationController = null;
			mMinigame = null;
			mITimer = null;
		}
	}
}
