/*
 * Trivia engine steps: start the trivia, next question, end the trivia.
 */
using UnityEngine;

namespace Scripts.com.game.trivia_engine
{
	public enum EnumTV_EngineState
	{

		StartTrivia,


		NextQuestion,

		EndTrivia
		
	}

}
