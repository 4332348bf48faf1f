/*
 * Per-level best result: game level id, best score and best stars.
 */
using UnityEngine;

namespace Scripts.com.game.rentevel.database.game_data
{
	public struct dtTV_DBScoreHistoryPreview
	{

		public int IdGameLevel;


		public int BestScore;


		public int BestStars;
		
	}

}
