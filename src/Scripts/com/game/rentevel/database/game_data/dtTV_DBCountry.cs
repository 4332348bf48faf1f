/*
 * Country record: numeric country id and the country's name as text.
 */
using UnityEngine;

namespace Scripts.com.game.rentevel.database.game_data
{
	public struct dtTV_DBCountry
	{

		public int IdCountry;


		public string CountryName;

	}

}
