/*
 * Tip record: numeric id, title and description text.
 */
using UnityEngine;

namespace Scripts.com.game.rentevel.database.game_data
{
	public struct dtTV_DBTip
	{
		public int IdTip;


		public string Title;


		public string Description;

	}

}
