/*
 * Campaign record: campaign id, campaign name, an integer multiplier and the country id.
 */
using UnityEngine;

namespace Scripts.com.game.rentevel.database.game_data
{
	public struct dtTV_DBCampaign
	{

		public int idCampaign;


		public string CampaignName;


		public int Multiplier;


		public int IdCountry;

	}

}
