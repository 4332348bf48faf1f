/*
 * Serializable game settings: questions per level, scores for correct answers, incorrect answers
 * and per second, three star percentages, a spectator bonus percentage and an array of analytics
 * email addresses.
 */
using System;
using UnityEngine;
namespace Scripts.com.game.trivia_engine.configuration
{
	[Serializable]
	public struct dtTV_InitialConfiguration
	{

		public int QuestionsByLevel;


		public float ScoreByCorrectAnswer;


		public float ScoreByIncorrectAnswer;


		public float ScoreBySecond;


		public float Star_1_percentage;


		public float Star_2_percentage;


		public float Star_3_percentage;


		public float SpectatorBonusPercentage;


		public string[] AnalyticEmails;
	
	}

}
