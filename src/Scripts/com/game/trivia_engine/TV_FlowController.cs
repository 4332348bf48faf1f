/*
 * Steps through a question group one question at a time as a two-state machine. Start stores the
 * group and sets the index to -1 with the flow at NextQuestion. The next Update advances the
 * index, passes that question to the minigame controller, notifies the engine and then waits.
 * While waiting, each frame checks whether the minigame controller reports Finished and, if so,
 * returns to NextQuestion. When no question remains, it asks the engine to raise the end event
 * instead.
 */
using Scripts.com.game.trivia_engine.configuration;
using Scripts.com.game.trivia_engine.data;
using Scripts.com.game.trivia_engine.minigames;
using Scripts.com.game.trivia_engine.minigames.normal;

namespace Scripts.com.game.trivia_engine
{
	public class TV_FlowController
	{
		#region Local variables
        private TV_Engine mEngine;
        private TV_MinigameController mMinigameController;
        
		private int mCurrentQuestionIndex;
		private int mTotalQuestions;
		
		private dtTV_QuestionGroup mQuestionGroup;
        private dtTV_Question mCurrentQuestion;
        private EnumTV_QuestionFlow mCurrentFlow;
		#endregion

		#region Properties
		public TV_Engine Engine { get { return mEngine; } }
		public TV_MinigameController MinigameController { get { return mMinigameController; } }
        public dtTV_Question CurrentQuestionData { get { return mCurrentQuestion; } }
        public dtTV_QuestionGroup QuestionGroupData { get { return mQuestionGroup; } }
		#endregion

        #region Interface
        public TV_FlowController(TV_Engine engine)
        {
            mEngine = engine;
            mCurrentFlow = EnumTV_QuestionFlow.None;
        }

		public void Initialize()
		{
			// The engine's constructor builds the minigame controller before this can be called,
			// so the reference is set here.
			mMinigameController = mEngine.MinigameController;
		}

		public void Reset()
		{
			mCurrentQuestionIndex = -1;
			mCurrentFlow = EnumTV_QuestionFlow.None;
		}

        public void Start(ref dtTV_QuestionGroup group)
        {
			// Inicializamos lo necesario para el Flujo de la Trivia
			mQuestionGroup = group;
			// Count is used as the question total, so it must not exceed the length of Questions
			// or indexing in Update fails.
			mTotalQuestions = group.Count;
			mCurrentQuestionIndex = -1;

			// Vamos a empezar a mostrar las preguntas
			mCurrentFlow = EnumTV_QuestionFlow.NextQuestion;
        }

		public void NextQuestion()
		{    
			// Moves on only from WaitingAnswer. Repeated calls, or calls in any other state,
			// change nothing.
			if( mCurrentFlow == EnumTV_QuestionFlow.WaitingAnswer )
			{
				mCurrentFlow = EnumTV_QuestionFlow.NextQuestion;
			}
		}
        
        public void Update(float dt)
        {
			#region SWITCH CURRENTFLOW
			switch(mCurrentFlow)
			{
				#region EnumTV_QuestionFlow.NextQuestion
				case EnumTV_QuestionFlow.NextQuestion:
					// Vamos a esperar la pregunta
					mCurrentFlow = EnumTV_QuestionFlow.WaitingAnswer;

					// Example: with 3 questions the index goes from -1 to 0, 1 and 2. On the
					// fourth pass 2 + 1 < 3 fails, and the end event is raised. The flow was
					// already set to WaitingAnswer above, so it then stays there.
					if( mCurrentQuestionIndex + 1 < mTotalQuestions ) {
						// A descuidar le pregunta siguiente
						mCurrentQuestionIndex++;
						mCurrentQuestion = mQuestionGroup.Questions[mCurrentQuestionIndex];

						// Actuamos en consecuencia de lo que nos indique la pregunta
						mMinigameController.ShowNextQuestion(ref mCurrentQuestion);
						mEngine.OnNextQuestion();
					}
					else {
						mEngine.OnEndMinigame(mMinigameController);
					}
				break;
				#endregion
				#region EnumTV_QuestionFlow.WaitingAnswer
				case EnumTV_QuestionFlow.WaitingAnswer:
					// Si la pregunta ya finalizó continuamos el flujo
					if( mMinigameController.CurrentFlow == EnumTV_MinigameFlow.Finished ) {
						mCurrentFlow = EnumTV_QuestionFlow.NextQuestion;
					}
				break;
				#endregion
			}
			#endregion SWITCH CURRENTFLOW
        }

        public void Free()
        {
            
        }
        #endregion
	}
}
