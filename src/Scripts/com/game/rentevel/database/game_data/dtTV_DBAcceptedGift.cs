/*
 * Accepted gift record: bonus score id, points awarded and the DateTime it happened.
 */
using System;

namespace Scripts.com.game.rentevel.database.game_data
{

	public struct dtTV_DBAcceptedGift
	{
		public int IdBonusScore;


		public int Points;


		public DateTime Datetime;
	}

}
