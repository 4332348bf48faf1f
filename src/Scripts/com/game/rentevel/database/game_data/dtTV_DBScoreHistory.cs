/*
 * Score history entry: datetime held as text, the score and the star count.
 */
using UnityEngine;

namespace Scripts.com.game.rentevel.database.game_data
{
	public struct dtTV_DBScoreHistory
	{

		public string Datetime;


		public int Score;


		public int Stars;
		
	}

}
