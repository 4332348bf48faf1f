/*
 * Database operation states, from none through connecting, signing in, data fetches and saves, and
 * spectator steps, to offline variants of several lookups.
 */
using UnityEngine;

namespace Scripts.com.game.rentevel.database.data
{
	public enum EnumTV_DatabaseState
	{

		None,


		Connect,


		SignIn,


		GetQuestionsAndAnswers,


		GetInitConfiguration,


		SaveGameData,


		GetGameData,


		GetHighscore, 


		SpectatorSingIn, 


		Spectator_GetAllDoctors,


		GetWholeDatabase,


		Offline_GetAllDoctors,


		Offline_GetSpectators,


		Offline_GetInitConfiguration,


		Offline_GetUserData

	}

}
