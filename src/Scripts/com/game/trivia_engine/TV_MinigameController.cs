/*
 * Runs one minigame instance per question, keeps the answer tallies and time counters, and reports
 * to the flow controller when a question is over. ShowNextQuestion creates the minigame for the
 * question's type through reflection, passing this controller to its constructor, initializes it
 * and enters InGame. When the question has a positive answer time, a 1250 wait interval runs
 * first. Update then counts time, sends TimeOut to the minigame when the time is up and plays a
 * warning sound near the end. Once the minigame reports IsFinished, Update frees it and calls
 * NextQuestion on the flow controller.
 */
using System;
using Assets.Scripts.com.dravazo.framework.utils.system.callbackTimer;
using Assets.Scripts.com.dravazo.framewok.components.sound.data;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
using Scripts.com.game.trivia_engine.configuration;
using Scripts.com.game.trivia_engine.data;
using Scripts.com.game.trivia_engine.minigames;
using Scripts.com.game.trivia_engine.minigames.normal;

namespace Scripts.com.game.trivia_engine
{
	public class TV_MinigameController
	{
		#region Local variables
        private TV_Engine mEngine;
        private TV_FlowController mFlowController;

		private dtTV_Question mCurrentQuestion;		
		private TV_BaseTriviaMinigame mCurrentGame;
		
        private EnumTV_MinigameFlow mCurrentFlow;
        private NInterval<bool> mIWaitTimer;

		/// <summary>
		/// Set once the answer time runs out, so TimeOut reaches the minigame only once per
		/// question. ShowNextQuestion clears it.
		/// </summary>
		private bool mCurrentGameIsTimeOut;
		/// <summary>
		/// Set by UserMadeInteraction, this stops both time counters for the rest of the current
		/// question.
		/// </summary>
		private bool mUserInteractionMade;
		/// <summary>
		/// True when the question has no positive answer time. In that case no time is counted and
		/// this controller never triggers TimeOut.
		/// </summary>
		private bool mDisableTimer;

		protected int mCorrectAnswer_ByUser;
		protected int mIncorrectAnswer_ByUser;

		/// <summary>
		/// The total time that the player is playing.
		/// This parameter is used to calculate the score of the player.
		/// </summary>
		protected float mTimeSpentPlaying;
		/// <summary>
		/// The time spent playing on Current Game.
		/// This variable is used to match with the QuestionTime of each Question.
		/// </summary>
		protected float mTimeSpentPlayingIndividualGame;
		protected float mTotalTimeIndividualGame;
		#endregion
		
		#region Local methods
		/// <summary>
		/// Set by Initialize. It must be a TV_BaseTriviaMinigame with a constructor that takes this
		/// controller.
		/// </summary>
		private Type mNormalMinigameType;
		#endregion
		
		#region Interface
        public TV_MinigameController(TV_Engine engine)
        {
            mEngine = engine;
			mCurrentFlow = EnumTV_MinigameFlow.None;
            mCorrectAnswer_ByUser = 0;
            mIncorrectAnswer_ByUser = 0;
            mTimeSpentPlaying = 0;
            mTimeSpentPlayingIndividualGame = 0;

			mCurrentGameIsTimeOut = false;
			mUserInteractionMade = false;
			mDisableTimer = false;
        }

		public void Initialize( Type normal_minigame )
		{
			mNormalMinigameType = normal_minigame;
			mFlowController = mEngine.FlowController;
		}

        public void Reset()
        {
			mCurrentFlow = EnumTV_MinigameFlow.None;
            mCorrectAnswer_ByUser = 0;
            mIncorrectAnswer_ByUser = 0;
            mTimeSpentPlaying = 0;
        }

		public void OnTouchCollider(EnumNSceneFunctionalities funcEvent, dtNSceneArguments arg)
		{
			if( mCurrentGame != null ) {
				mCurrentGame.OnTouchCollider(funcEvent, arg);
			}
		}
		#endregion

		#region Properties
		public bool IsDisableTimer { get { return mDisableTimer; } }
		public int CorrectAnswer_ByUser { get { return mCorrectAnswer_ByUser; } }
		public int IncorrectAnswer_ByUser { get { return mIncorrectAnswer_ByUser; } }
        public float TimeSpentPlaying { get { return mTimeSpentPlaying; } }
        public float TimeSpentPlayingIndividualGame { get { return mTimeSpentPlayingIndividualGame; } }
        public float TotalTimeIndividualGame { get { return mTotalTimeIndividualGame; } }
		public TV_Engine Engine { get { return mEngine; } }
        public TV_FlowController FlowController { get { return mFlowController; } }
        public EnumTV_MinigameFlow CurrentFlow { get { return mCurrentFlow; } }
		public TV_BaseTriviaMinigame CurrentGame { get { return mCurrentGame; } }
		#endregion
		
		#region Delegates/Callbacks
		internal void MadeGoodAnswer()
		{
			mCorrectAnswer_ByUser++;
			mEngine.TriviaComponent.Game.ChangeBackgroundContainer(EnumTV_AnswerState.GoodAnswer);
			mEngine.TriviaComponent.Game.AC_EffectResponsive.GotoState("anim_trivia_statusEffect_show_correct");
			WrapperReference.CreateCallbackTimer(1500, delegate {
				mEngine.TriviaComponent.Game.ChangeBackgroundContainer(EnumTV_AnswerState.Neutral);
			});
		}
		
		internal void MadeBadAnswer()
		{
			mIncorrectAnswer_ByUser++;
			mEngine.TriviaComponent.Game.ChangeBackgroundContainer(EnumTV_AnswerState.BadAnswer);
			mEngine.TriviaComponent.Game.AC_EffectResponsive.GotoState("anim_trivia_statusEffect_show_incorrect");
			WrapperReference.CreateCallbackTimer(1500, delegate {
				mEngine.TriviaComponent.Game.ChangeBackgroundContainer(EnumTV_AnswerState.Neutral);
			});
		}
		
		/// <summary>
		/// Counted as incorrect like MadeBadAnswer, but it plays no status effect animation.
		/// </summary>
		internal void TimeOut()
		{
			mIncorrectAnswer_ByUser++;
			mEngine.TriviaComponent.Game.ChangeBackgroundContainer(EnumTV_AnswerState.BadAnswer);
			WrapperReference.CreateCallbackTimer(1500, delegate {
				mEngine.TriviaComponent.Game.ChangeBackgroundContainer(EnumTV_AnswerState.Neutral);
			});
		}

		internal void UserMadeInteraction()
		{
			mUserInteractionMade = true;
			NSoundInstance instance = mEngine.TriviaComponent.Game.SoundManager.GetSoundInstance( "time_se_acaba" );
			if( instance != null ) {
				instance.FadeOut(1000);
			}
		}
		#endregion

		public void ShowNextQuestion(ref dtTV_Question question)
		{
			mCurrentQuestion = question;
            mTotalTimeIndividualGame = question.TimeToAnswer;
            mTimeSpentPlayingIndividualGame = 0.0f;

			mCurrentGameIsTimeOut = false;
			mUserInteractionMade = false;
			
			// Only Normal questions map to a type. Any other type leaves this null, so
			// CreateInstance throws and the catch below handles it.
			Type minigameType = null;
			EnumTV_QuestionType type = mCurrentQuestion.Type;
			switch(type)
			{
			case EnumTV_QuestionType.Normal:		minigameType = this.mNormalMinigameType; break;
			}
			
			try {
				mCurrentGame = (TV_BaseTriviaMinigame)Activator.CreateInstance( minigameType, new object[]{ this } );
			}
			catch(Exception ex) {
				// The inner exception is preferred because a failure inside the minigame
				// constructor arrives wrapped by CreateInstance. The error is logged and rethrown,
				// so the question never enters InGame.
				string message = ex.InnerException != null ? ex.InnerException.ToString() : ex.ToString();
				string exMessage = ex.Message;
				WrapperReference.LogError(new object[]{ message });
				throw new Exception("TV_MinigameController::ShowNextQuestion> " + message);
			}

			if( mCurrentGame != null ) {
				mCurrentGame.Initialize( ref question );
				this.mCurrentFlow = EnumTV_MinigameFlow.InGame;
				// Example: TimeToAnswer 10 starts the wait interval now, and counting begins after
				// it ends. TimeToAnswer 0 disables the timer, so the question lasts until the
				// minigame finishes by itself.
				if( mTotalTimeIndividualGame > 0 ) {
					this.mDisableTimer = false;
					this.mIWaitTimer = new NInterval<bool>( 1250 );
					// The listener frees the interval and sets the field to null. That null is
					// what lets Update begin counting answer time.
					this.mIWaitTimer.AddEventListener( Assets.Scripts.com.dravazo.framewok.core.events.NIntervalEvent.END_INTERVAL, delegate( Assets.Scripts.com.dravazo.framewok.core.events.NIntervalEvent iEvent, bool value ) {
						if( this.mIWaitTimer != null ) {
							this.mIWaitTimer.Free();
						}
						this.mIWaitTimer = null;
					});
				}
				else {
					mDisableTimer = true;
				}
			}
		}
        
		public void Update(float dt)
		{
			#region SWITCH
            switch (mCurrentFlow)
            {
				#region EnumTV_MinigameFlow.InGame
				case EnumTV_MinigameFlow.InGame:
					if( mCurrentGame != null ) {
						// While the wait interval exists, it advances instead of time being
						// counted, so the answer time starts only after the interval ends.
						if( this.mIWaitTimer != null )
						{
							this.mIWaitTimer.Update(dt);
						}
						else if( !this.mDisableTimer && !this.mUserInteractionMade )
						{
							// This total keeps growing across questions, even after a timeout, and
							// only Reset clears it. The per-question counter below stops once time
							// runs out.
							this.mTimeSpentPlaying += dt;
							if( this.mCurrentGameIsTimeOut == false )
							{
								this.mTimeSpentPlayingIndividualGame += dt;
								// Example: with a question time of 10, PlaySound is called on
								// every frame from 7 up to 10. At 10 or more, TimeOut fires once
								// and the warning branch is no longer reached.
								if( this.mTimeSpentPlayingIndividualGame >= this.mTotalTimeIndividualGame ) {
									this.mCurrentGame.TimeOut();
									this.mCurrentGameIsTimeOut = true;
								}
								else if(this.mTimeSpentPlayingIndividualGame >= this.mTotalTimeIndividualGame - 3){
									mEngine.TriviaComponent.Game.SoundManager.PlaySound( "sounds/time_se_acaba", false, 1.0f, true );
								}
							}
						}
						
						// A finished minigame is not updated again. This frame only sets Finished,
						// and the next Update frees it.
						if( this.mCurrentGame.IsFinished == false ) {
							this.mCurrentGame.Update(dt);
						}
						else {
							this.mCurrentFlow = EnumTV_MinigameFlow.Finished;
						}
					}
				break;
				#endregion
				#region EnumTV_MinigameFlow.Finished
				// Frees the minigame and clears the per-question time before notifying the flow
				// controller. After this, the flow stays None until ShowNextQuestion sets InGame
				// again.
				case EnumTV_MinigameFlow.Finished:
					if( mCurrentGame != null ) {
						mCurrentGame.Free();
					}
					this.mCurrentGame = null;
					this.mTimeSpentPlayingIndividualGame = 0;
					this.mCurrentFlow = EnumTV_MinigameFlow.None;
					this.mFlowController.NextQuestion();
				break;
				#endregion
			}
			#endregion
		}

		/// <summary>
		/// Only releases the current minigame and the wait interval. The flow state and the
		/// counters are left as they are.
		/// </summary>
		public void Free()
		{
			if( mCurrentGame != null ) {
				mCurrentGame.Free();
			}
			this.mCurrentGame = null;
			if( this.mIWaitTimer != null ) {
				this.mIWaitTimer.Free();
			}
			this.mIWaitTimer = null;
		}
	}
}
