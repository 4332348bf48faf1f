/*
 * Gift record: id, title, description and its point value.
 */
using UnityEngine;

namespace Scripts.com.game.rentevel.database.game_data
{
	public struct dtTV_DBGift
	{

		public int IdGift;


		public string Title;


		public string Description;


		public int Points;

	}

}
