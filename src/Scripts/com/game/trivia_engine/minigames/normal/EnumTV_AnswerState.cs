/*
 * Answer states: initial, good answer, bad answer or neutral.
 */
using UnityEngine;

namespace Scripts.com.game.trivia_engine.minigames.normal
{
	public enum EnumTV_AnswerState
	{

		Init,

		GoodAnswer,


		BadAnswer,
		
		Neutral
	}

}
