/*
 * Owns one flow controller and one minigame controller for a trivia component and relays their
 * events to listeners. The constructor creates both controllers, and each keeps this engine.
 * Initialize must run next: each controller then fetches the other through this engine's
 * properties, and the minigame type is passed on. Start marks the game as started, hands the
 * question group to the flow controller and raises the start event. From then on, each Update
 * drives the flow controller before the minigame controller. The controllers call back
 * OnNextQuestion and OnEndMinigame, which raise the matching events.
 */
using System;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
using Assets.Scripts.com.dravazo.framewok.core;
using Scripts.com.game.trivia_engine.configuration;
using Scripts.com.game.trivia_engine.data;
using Scripts.com.game.trivia_engine.minigames;
using Scripts.com.game.trivia_engine.minigames.normal;
using Scripts.com.game.trivia_engine.components;

namespace Scripts.com.game.trivia_engine
{
	public class TV_Engine
	{
		#region Local variables
		private TV_TriviaComponent mTriviaComponent;
		private TV_FlowController mFlowController;
		private TV_MinigameController mMinigameController;

        private bool mGameStarted;
		#endregion

		#region Events
		/// <summary>
		/// Start and next-question listeners receive only the state. End-of-trivia listeners also
		/// receive the minigame controller, so they can read its answer counts and times.
		/// </summary>
		public delegate void CallbackFunction(EnumTV_EngineState state);
		private event CallbackFunction mOnStartTrivia;
		private event CallbackFunction mOnNextQuestionTrivia;
		
		public delegate void CallbackFunction_EndTrivia(EnumTV_EngineState state, TV_MinigameController minigame);
		private event CallbackFunction_EndTrivia mOnEndTrivia;
		#endregion

		#region Properties
        public bool GameStarted { get { return mGameStarted; } }
		public TV_TriviaComponent TriviaComponent { get { return mTriviaComponent; } }
		public TV_FlowController FlowController { get { return mFlowController; } }
		public TV_MinigameController MinigameController { get { return mMinigameController; } }
		#endregion
		
		#region Interface
		public TV_Engine(TV_TriviaComponent component)
		{
			mTriviaComponent = component;
            mGameStarted = false;

			mFlowController = new TV_FlowController(this);
			mMinigameController = new TV_MinigameController(this);
		}


		public void Initialize( Type normal_minigame )
		{
			mFlowController.Initialize();
			mMinigameController.Initialize( normal_minigame );
		}

        public void Reset()
        {
            mGameStarted = false;
            
            mFlowController.Reset();
			mMinigameController.Reset();
        }
		#endregion

		#region Events
		internal void AddEventListener( EnumTV_EngineState eState, CallbackFunction target ) 
		{
			// States other than StartTrivia and NextQuestion are ignored without error, so
			// EndTrivia listeners must go through AddEventListener_EndTrivia.
			switch(eState) {
			case EnumTV_EngineState.StartTrivia:	mOnStartTrivia += target; break;
			case EnumTV_EngineState.NextQuestion:	mOnNextQuestionTrivia += target; break;
			}
		}

		internal void AddEventListener_EndTrivia( EnumTV_EngineState eState, CallbackFunction_EndTrivia target ) 
		{
			switch(eState) {
			case EnumTV_EngineState.EndTrivia:	mOnEndTrivia += target; break;
			}
		}
		
		internal void RemoveEventListener( EnumTV_EngineState eState, CallbackFunction target ) 
		{
			switch(eState) {
			case EnumTV_EngineState.StartTrivia:	mOnStartTrivia -= target; break;
			case EnumTV_EngineState.NextQuestion:	mOnNextQuestionTrivia -= target; break;
			}
		}

		internal void RemoveEventListener_EndTrivia( EnumTV_EngineState eState, CallbackFunction_EndTrivia target ) 
		{
			switch(eState) {
			case EnumTV_EngineState.EndTrivia:	mOnEndTrivia -= target; break;
			}
		}
		#endregion

		public void Start(ref dtTV_QuestionGroup group)
		{
            mGameStarted = true;

			mFlowController.Start( ref group );
			
			if( mOnStartTrivia != null ) {
				mOnStartTrivia(EnumTV_EngineState.StartTrivia);
			}
		}

		internal void OnNextQuestion()
		{
			if( mOnNextQuestionTrivia != null ) {
				mOnNextQuestionTrivia(EnumTV_EngineState.NextQuestion);
			}
		}

		internal void OnEndMinigame(TV_MinigameController minigame)
		{
			if( mOnEndTrivia != null ) {
				mOnEndTrivia(EnumTV_EngineState.EndTrivia, minigame);
			}
		}

		public void OnTouchCollider(EnumNSceneFunctionalities funcEvent, dtNSceneArguments arg)
		{
			mMinigameController.OnTouchCollider(funcEvent, arg);
		}
		
		public void Update(float dt)
		{
            // Before Start and after Reset, neither controller advances: no question is shown and
            // no answer time is counted.
            if (mGameStarted)
            {
                // The flow controller runs first, so a question it picks in this frame is already
                // InGame when the minigame controller updates in the same frame.
                mFlowController.Update(dt);
                mMinigameController.Update(dt);
            }
		}

		public void Free()
		{
			mFlowController.Free();
			mMinigameController.Free();

			// Update, OnTouchCollider and Reset all use these fields, so Free has to be the last
			// call made on the engine.
			mFlowController = null;
			mMinigameController = null;
		}
	}
}
