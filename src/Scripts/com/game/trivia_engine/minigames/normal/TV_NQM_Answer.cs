/*
 * Drives one answer button of a normal question. It instantiates a prefab under the minigame's
 * object, sizes the answer text to fit, and runs a small timer-and-animation cycle. Initialize
 * starts a timer whose end plays the appear animation, and once that animation ends the button
 * shows and accepts touches. A touch on this button is reported once to the minigame through
 * NotifyAnswerAndValidate. MakeGoodAnswer, MakeBadAnswer or MakeNeutralAnswer then recolour the
 * button and start a delayed disappear. Update must be called every frame, since it is the only
 * place the text field and the timer advance.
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
using Assets.Scripts.com.dravazo.framework.utils;

using Scripts.com.game.trivia_engine.configuration;

namespace Scripts.com.game.trivia_engine.minigames.normal
{
	public class TV_NQM_Answer
	{
		private const string M_GO_PARENT = "GOP_Answer";
		private GameObject mPFabGameObject;
		private GameObject mGOP_Parent;
		private GameObject mGO_Answer;
		private GameObject mGO_AnswerSprite;
		private TextMesh mTextMesh;
		private NTextfield mTextfield_Answer;
		private NAnimationController mAnimationController;
		private TV_NormalQuestionMinigame mMinigame;
		/// <summary>
		/// Single-shot delay timer. It is freed and set to null when it ends, and each Make* call
		/// installs a new one carrying the state to act on.
		/// </summary>
		private NInterval<EnumTV_AnswerState> mITimer;		
		/// <summary>
		/// Optional callback that supplies the sprite for an answer state. When it is unset or
		/// returns null, the current sprite is kept.
		/// </summary>
		private Func<EnumTV_AnswerState , Sprite> mOnFuncGetSpriteByAnswer;
		
		private int mIndex;
		private int mCorrectIndex;
		/// <summary>
		/// True only between the end of the appear animation and the first answer or the disappear
		/// animation.
		/// </summary>
		private bool mEnableInteraction;
		private bool mAlreadyAnswer;//IL: solo puede contestar por pregunta 1 vez, no lo aprovechen para contestar las demás preguntas
		
		public TV_NQM_Answer( TV_NormalQuestionMinigame minigame , string prefabPath )
		{
			mMinigame = minigame;
			mAlreadyAnswer = false;
			mEnableInteraction = false;
		
			mPFabGameObject = WrapperReference.InstantiatePreFab(prefabPath);
			
			NUnityUtils.SetGameobjectParent(
							mMinigame.GameObject,
							mPFabGameObject);
			
			// The text and the sprite are each found as the first child of GOP_Answer that has the
			// needed component, so the prefab must hold both under that child.
			mGOP_Parent = NUnityUtils.GetChildFromParent(mPFabGameObject , M_GO_PARENT);
			mGO_Answer = NUnityUtils.GetFirstChildFromParentWithComponents(
				mGOP_Parent , new Type[]{typeof(TextMesh)} );
			mTextMesh = mGO_Answer.GetComponent<TextMesh>();	
			mGO_AnswerSprite = NUnityUtils.GetFirstChildFromParentWithComponents(
				mGOP_Parent , new Type[]{typeof(SpriteRenderer)} );
			SpriteRenderer ren = mGO_AnswerSprite.GetComponent<SpriteRenderer>();	
				
			// The two widths cancel out: right = left - (left - (extents.x + 2)) = extents.x + 2.
			// For example, LeftBottom.x of -3 and a sprite half-width of 1.5 give left 6 and a
			// wrap width of 3.5, whatever the screen size.
			float maximum_left_width = NMath.Abs(mMinigame.Responsive_LeftBottom.x) * 2.0f ;
			float maximum_right_width = maximum_left_width - (NMath.Abs(mMinigame.Responsive_LeftBottom.x) * 2.0f - (ren.bounds.extents.x + 2));				
			
			mTextfield_Answer = new NTextfield(mGO_Answer);
			mTextfield_Answer.WrapTextOffset = maximum_right_width;		
			mAnimationController = mGOP_Parent.GetComponent<NAnimationController>();
			// The button starts hidden. OnEndAnimation chains Appear to Show and Disappear to
			// Hide.
			mAnimationController.GotoState("Anim_Answer_Hide");
			mAnimationController.AddEventListener( NEnumAnimationState.OnAnimationEnd , OnEndAnimation );
		}
		
		public int Index { get{return mIndex;} }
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
		
		public void Initialize( int index , int correctIndex , string answer , int startTime )
		{
			mIndex = index;
			mCorrectIndex = correctIndex;
			
			// ProcessText returns the text unchanged. Its only lasting effect is the character
			// size it leaves on the textfield.
			mTextfield_Answer.Text = ProcessText( mTextfield_Answer , answer );

			mPFabGameObject.name = "GO_PFabAnswer_" + mIndex;
			
			mITimer = new NInterval<EnumTV_AnswerState>( startTime , 0 , EnumTV_AnswerState.Init );
			mITimer.AddEventListener(NIntervalEvent.END_INTERVAL , OnEndInterval);
		}
		
		private string ProcessText ( NTextfield textfield , string text )
		{
			// Size 0.033 is kept when the wrapped height lies strictly between the two-line
			// limits. Otherwise the size drops to 0.029 and stays there, whatever the three-line
			// check reports.
			bool success_mode = FitsOnTwoLines(textfield , text);
			if ( ! success_mode ) 
			{
				FitsOnThreeLines( textfield ,  text );
			}
			return text;
		}
		
		private bool FitsOnTwoLines ( NTextfield textfield , string text )
		{
			textfield.CharacterSize = 0.033f;
			string result_text = NUnityUtils.WrapTextfield( textfield , text , textfield.WrapTextOffset );
			float max_line_width = 0 ;
			
			Vector2 size = NUnityUtils.GetTextSize( textfield , result_text , out max_line_width );
			// Both bounds are exclusive, so a height equal to either limit counts as not fitting.
			return size.y > TV_StaticSettings.ANSWER_TWO_LINES_LIMIT.x && size.y  < TV_StaticSettings.ANSWER_TWO_LINES_LIMIT.y;
		}
		
		private bool FitsOnThreeLines ( NTextfield textfield , string text )
		{
			textfield.CharacterSize = 0.029f;
			string result_text = NUnityUtils.WrapTextfield( textfield , text , textfield.WrapTextOffset );
			float max_line_width = 0 ;
			
			Vector2 size = NUnityUtils.GetTextSize( textfield , result_text , out max_line_width );
			return
				size.y > TV_StaticSettings.ANSWER_THREE_LINES_LIMIT.x && 
				size.y  < TV_StaticSettings.ANSWER_THREE_LINES_LIMIT.y;
		}

		public void RegisterFunc_GetSpriteByAnswer( Func<EnumTV_AnswerState , Sprite> function )
		{
			mOnFuncGetSpriteByAnswer = function;
		}
		

		private void OnEndInterval( NIntervalEvent iEvent , EnumTV_AnswerState argument)
		{
			// Freeing and clearing the timer first means Update stops ticking it, and a later
			// Make* call can install a new one.
			if ( mITimer != null )
			{
				mITimer.Free();
			}
			mITimer = null;
			switch( argument )
			{
				// GoodAnswer and BadAnswer both end in the disappear animation. Only the colour,
				// sprite and sound differ, and the Make* methods set those earlier.
				case EnumTV_AnswerState.Init:
					mAnimationController.GotoState("Anim_Answer_Appear");				
				break;
				case EnumTV_AnswerState.GoodAnswer:					
					mAnimationController.GotoState("Anim_Answer_Disappear");				
				break;
				case EnumTV_AnswerState.BadAnswer:
					mAnimationController.GotoState("Anim_Answer_Disappear");				
				break;
			}
		}
		
		private void OnEndAnimation( NEnumAnimationState aEvent , string animation )
		{
			switch ( animation )
			{
				// Interaction opens only after the appear animation has finished, so touches
				// during the entrance are ignored.
				case "Anim_Answer_Appear":
					mAnimationController.GotoState("Anim_Answer_Show");
					mEnableInteraction = true;
				break;
				
				case "Anim_Answer_Disappear":
					mAnimationController.GotoState("Anim_Answer_Hide");	
                    
                    // Tells the minigame that this element has finished leaving, after it is
                    // already back in the hidden state.
                    mMinigame.DissapearTransitionObject();
                    mEnableInteraction = false;
				break;
			}
		}
		
		public void OnTouchCollider ( EnumNSceneFunctionalities funcEvent , dtNSceneArguments arg )
        {
			// There are three gates: the button is shown, it has not answered yet, and the touched
			// object is this button's GOP_Answer child, matched by instance ID.
			if ( 
					mEnableInteraction && 
					!mAlreadyAnswer && //IL: Solo puede contestar una vez esta pregunta
					mGOP_Parent.GetInstanceID() == arg.Parameter.GetInstanceID()
			    )
			{
				mMinigame.NotifyAnswerAndValidate( this );
			}
		}
		
		public void MakeGoodAnswer()
		{
			mEnableInteraction = false;
			mAlreadyAnswer = true;
			
			// The delay grows with the button's index: index 0 waits 800 and index 2 waits 1000,
			// so the buttons leave one after another.
			int time = mIndex * 100 + 800;
			mITimer = new NInterval<EnumTV_AnswerState>( time , 0 , EnumTV_AnswerState.GoodAnswer );
			mITimer.AddEventListener(NIntervalEvent.END_INTERVAL , OnEndInterval);	
			
			SpriteRenderer ren = mGO_AnswerSprite.GetComponent<SpriteRenderer>();
			// The ?? keeps the current sprite when no callback is registered or the callback
			// returns null.
			ren.sprite = GetSpriteByUserAnswer(EnumTV_AnswerState.GoodAnswer) ?? ren.sprite;
			
			mTextMesh.color = TV_StaticSettings.AFTER_ANSWER_CORRECT_TEXT_COLOR;
			
			mMinigame.Engine.TriviaComponent.Game.SoundManager.PlaySound(
					"sounds/responder_bien" , 
					false , 
					1.0f , 
					true);
		}
		
		public void MakeBadAnswer()
		{
			mEnableInteraction = false;
			mAlreadyAnswer = true;
			
			int time = mIndex * 100 + 800;
			mITimer = new NInterval<EnumTV_AnswerState>( time , 0 , EnumTV_AnswerState.BadAnswer );
			mITimer.AddEventListener(NIntervalEvent.END_INTERVAL , OnEndInterval);	
			
			SpriteRenderer ren = mGO_AnswerSprite.GetComponent<SpriteRenderer>();
			ren.sprite = GetSpriteByUserAnswer(EnumTV_AnswerState.BadAnswer) ?? ren.sprite;
			
			mTextMesh.color = TV_StaticSettings.AFTER_ANSWER_INCORRECT_TEXT_COLOR;
			
			mMinigame.Engine.TriviaComponent.Game.SoundManager.PlaySound(
					"sounds/responder_mal" , 
					false , 
					1.0f , 
					true);
		}
		
			
		
		public void MakeNeutralAnswer()
		{
			mEnableInteraction = false;
			mAlreadyAnswer = true;
			
			int time = mIndex * 100 + 800;
			// With BadAnswer as its state, OnEndInterval plays the disappear animation as it does
			// for the other two outcomes. Unlike them, this method plays no sound.
			mITimer = new NInterval<EnumTV_AnswerState>(time, 0, EnumTV_AnswerState.BadAnswer);
			mITimer.AddEventListener(NIntervalEvent.END_INTERVAL, OnEndInterval);

			SpriteRenderer ren = mGO_AnswerSprite.GetComponent<SpriteRenderer>();
			ren.sprite = GetSpriteByUserAnswer(EnumTV_AnswerState.Neutral) ?? ren.sprite;

			mTextMesh.color = TV_StaticSettings.AFTER_ANSWER_NEUTRAL_TEXT_COLOR;
		}
		
		private Sprite GetSpriteByUserAnswer ( EnumTV_AnswerState answerState )
		{
			Sprite spr = null;
			if ( mOnFuncGetSpriteByAnswer != null )
			{
				spr = mOnFuncGetSpriteByAnswer( answerState );
			}
			return spr;
		}
		
		public void Update( float dt )
		{
			// The timer is null between intervals, hence the check.
			mTextfield_Answer.Update(dt);
			
			if ( mITimer != null ) 
			{
				mITimer.Update(dt);
			}
		}
		
		/// <summary>
		/// Frees the timer and drops references. The instantiated prefab object is not destroyed
		/// here.
		/// </summary>
		public void Free ()
		{
			if ( mITimer != null ) 
			{
				mITimer.Free();				
			}
			
			mPFabGameObject = null;
			mGOP_Parent = null;
			mGO_Answer = null;
			mTextMesh = null;
			mAnimationController = null;
			mMinigame = null;
			mITimer = null;
		}
	}
}
