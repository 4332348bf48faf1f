/*
 * Serializable question kind: normal, true-or-false, or a problem case.
 */
using UnityEngine;
using System;

namespace Scripts.com.game.trivia_engine.data
{
	[Serializable]
	public enum EnumTV_QuestionType
	{

		Normal, 

		TrueOrFalse,

		ProblemCase

	} 

}
