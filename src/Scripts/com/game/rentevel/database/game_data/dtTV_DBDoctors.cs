/*
 * Doctor record: id, first and last name, user name, user category and speciality.
 */
using UnityEngine;

namespace Scripts.com.game.rentevel.database.game_data
{
	public struct dtTV_DBDoctors
	{

		public int Id;


		public string Name;


		public string LastName;


		public string UserName;


		public string UserCategory;


		public string UserSpeciality;

	}

}
