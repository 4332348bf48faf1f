/*
 * Serializable doctor profile: id, first and last name, speciality, user name, password, four
 * email fields, user category and sex as EnumTV_UserSex.
 */
using UnityEngine;
using System;
using Scripts.com.game.rentevel.data;

namespace Scripts.com.game.trivia_engine.configuration
{
	[Serializable]
	public struct dtTV_UserData
	{

		public int IdDoctor;


		public string Name;


		public string LastName;


		public string Speciality;


		public string UserName;


		public string Password;


		public string Email_1;


		public string Email_2;


		public string Email_3;


		public string Email_4;


		public string UserCategory;


		public EnumTV_UserSex Sex;

	}

}
