/*
 * Question flow: none, next question, waiting for an answer, finished.
 */
using UnityEngine;

namespace Scripts.com.game.trivia_engine.data
{
	public enum EnumTV_QuestionFlow
	{

		None,


		NextQuestion, 


		WaitingAnswer, 


		Finished

	}

}
