/*
 * Runs one multiple-choice question: Initialize builds a parent object, places a question object
 * near the top of the responsive screen area and stacks one answer object per answer below it.
 * Touches and per-frame updates are forwarded to the answers (and updates to the question). A
 * selection or a time-out is reported to the minigame controller, and each answer object is set to
 * a good, bad or neutral look. The question and every answer count as transition objects, and the
 * minigame is marked finished once that many disappearance calls have arrived.
 */
using System.Collections.Generic;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
using Scripts.com.game.trivia_engine.configuration;
using Assets.Scripts.com.dravazo.framewok.core.math;
using Assets.Scripts.com.dravazo.framewok.utils;
using UnityEngine;

namespace Scripts.com.game.trivia_engine.minigames.normal
{
	public class TV_NormalQuestionMinigame : TV_BaseTriviaMinigame
	{
		public const string GO_ANSWER_NAME = "GO_PFabAnswer_";
		public const string GO_NAME = "GO_TNMG_Parent";
		public const string GO_QUESTION = "GO_TNMG_Question";
		public const string GO_ANSWER = "GO_TNMG_Answer";

		// ------------------------------------------------------------------
		// Attributes
		// ------------------------------------------------------------------
		protected TV_NQM_Question mQuestionObject;
		protected List<TV_NQM_Answer> mAnswerObjects;
		/// <summary>
		/// Total of question plus answer objects, compared against mTransitionObjects_EndCounter in
		/// DissapearTransitionObject.
		/// </summary>
		protected int mTransitionObjectsCount;
		protected int mTransitionObjects_EndCounter;
		protected Vector3 mResponsive_LeftBottom;
		protected Vector3 mResponsive_RightTop;

		// ------------------------------------------------------------------
		// Constructor
		// ------------------------------------------------------------------
		public TV_NormalQuestionMinigame(TV_MinigameController controller) : base(controller)
		{
			mTransitionObjectsCount = 0;
			mTransitionObjects_EndCounter = 0;
		}

		// ------------------------------------------------------------------
		// Properties
		// ------------------------------------------------------------------
		public Vector3 Responsive_LeftBottom
		{
			get{ return mResponsive_LeftBottom; }
		}
		public Vector3 Responsive_RightTop
		{
			get{ return mResponsive_RightTop; }
		}

		// ------------------------------------------------------------------
		// Methods
		// ------------------------------------------------------------------
		public override void Initialize(ref dtTV_Question question)
		{
			base.Initialize(ref question);

			mGameObject = new GameObject(GO_NAME);
			NUnityUtils.SetGameobjectParent(mEngine.TriviaComponent.gameObject, mGameObject);

			mResponsive_LeftBottom 	= Vector3.zero;
			mResponsive_RightTop 	= Vector3.zero;
			NUnityUtils.ComputeResponsiveScreenPoints(mEngine.TriviaComponent.MainCamera, out mResponsive_LeftBottom, out mResponsive_RightTop);

			Vector3 topOffset = Vector3.zero;
			// The question sits at 80% of the way from the centre to the top; with a top of 5 that
			// gives y = 4.
			topOffset.y = NMath.Lerp(0, mResponsive_RightTop.y, 0.8f);

			Vector3 botOffset = Vector3.zero;
			// The first answer sits 20% of the way towards the bottom; with a bottom of -5 that
			// gives y = -1.
			botOffset.y = NMath.Lerp(0, mResponsive_LeftBottom.y, 0.2f);

			CreateQuestion(topOffset);
			CreateAnswers(botOffset, 1.2f);
		}

		protected void CreateQuestion(Vector3 offsetPosition)
		{
			//Instantiate question
			mQuestionObject = new TV_NQM_Question(this, "prefab/PFab_Question");
			// mDataQuestion is filled by base.Initialize, so this must run after it.
			mQuestionObject.Initialize(ref mDataQuestion, 500);
			mQuestionObject.Y = offsetPosition.y;
			
			//Counting transition objects to be sure when finish minigame
			mTransitionObjectsCount++;
		}
		
		protected void CreateAnswers(Vector3 offsetPosition, float nextAnswerOffset)
		{
			//Instantiate answers
			mAnswerObjects = new List<TV_NQM_Answer>();
			for(int i = 0; i < mDataQuestion.AnswerCount; i++)
			{
				TV_NQM_Answer ans = new TV_NQM_Answer(this, "prefab/PFab_Answer");
				// The last argument grows by 100 for each answer: 750, 850, 950 for three answers.
				ans.Initialize(i, mDataQuestion.CorrectIndex, mDataQuestion.Answers[i], 750 + i * 100);
				ans.RegisterFunc_GetSpriteByAnswer(GetSpriteByAnswer);
				// Answers step down by nextAnswerOffset; with a start of -1 and 1.2, they land at
				// -1, -2.2 and -3.4.
				ans.Y = offsetPosition.y + (i * -nextAnswerOffset);
				mAnswerObjects.Add(ans);
				
				//Counting transition objects to be sure when finish minigame
				mTransitionObjectsCount++;
			}
		}

		/// <summary>
		/// Subclasses override this to give a sprite for each answer state; here no sprite is
		/// returned.
		/// </summary>
		protected virtual Sprite GetSpriteByAnswer(EnumTV_AnswerState answer)
		{
			return null;
		}
		
		public override void OnTouchCollider(EnumNSceneFunctionalities funcEvent, dtNSceneArguments arg)
		{
			base.OnTouchCollider(funcEvent, arg);
			
			//Notify event on childs
			for(int i = 0; i < mAnswerObjects.Count; i++)
			{
				mAnswerObjects[i].OnTouchCollider(funcEvent, arg);
			}
		}

		public void NotifyAnswerAndValidate(TV_NQM_Answer answer)
		{
			// Answers are matched by Index, so only the selected answer's index decides
			// correctness.
			bool isCorrectAns = (answer.Index == mDataQuestion.CorrectIndex);

			if(isCorrectAns) 			mMinigameController.MadeGoodAnswer();
			else 						mMinigameController.MadeBadAnswer();
			
			//Notify interaction user
			mMinigameController.UserMadeInteraction();

			mQuestionObject.MakeDisappear();
			// The chosen answer is shown as good or bad, and every other answer becomes neutral,
			// even the correct one.
			for(int i = 0; i< mAnswerObjects.Count; i++)
			{
				TV_NQM_Answer currentAns = mAnswerObjects[i];
				bool currentIsSelectedAns = (currentAns.Index == answer.Index);
				if(currentIsSelectedAns)
				{
					if(currentAns.Index == mDataQuestion.CorrectIndex) 	currentAns.MakeGoodAnswer();
					else 												currentAns.MakeBadAnswer();
				}
				else 													currentAns.MakeNeutralAnswer();
			}
		}

		public void NotifyTimeOutAndValidate()
		{
			mQuestionObject.MakeDisappear();
			mMinigameController.TimeOut();
			mMinigameController.UserMadeInteraction();
			
			// On time-out no answer is neutral: the correct one is shown as good and all others as
			// bad.
			for(int i = 0; i< mAnswerObjects.Count; i++)
			{
				TV_NQM_Answer currentAns = mAnswerObjects[i];
				if(currentAns.Index == mDataQuestion.CorrectIndex) 	currentAns.MakeGoodAnswer();
				else                                                currentAns.MakeBadAnswer();
			}
		}
		
		public override void TimeOut()
		{
			base.TimeOut();
			NotifyTimeOutAndValidate();
		}
		
		public void DissapearTransitionObject()
		{
			mTransitionObjects_EndCounter++;
			// Uses >= so extra calls keep it finished; with one question and four answers, the
			// fifth call sets it.
			if(mTransitionObjects_EndCounter >= mTransitionObjectsCount)
			{
				mIsFinished = true;	
			}	
		}
		
		public override void Update(float dt)
		{
			base.Update(dt);
			// Update and Free read objects created in Initialize, so Initialize must run first.
			mQuestionObject.Update(dt);
			for(int i = 0; i < mAnswerObjects.Count; i++)
			{
				mAnswerObjects[i].Update(dt);
			}
		}
		
		public override void Free()
		{
			if(mQuestionObject != null)	mQuestionObject.Free();
			for(int i = 0; i < mAnswerObjects.Count; i++)
			{
				mAnswerObjects[i].Free();
                mAnswerObjects[i] = null;
			}
			mQuestionObject = null;
			mAnswerObjects = null;
			
			// Children are freed before the base, which runs last.
			base.Free();
		}

	}
}
