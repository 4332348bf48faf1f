/*
 * Shows the signed-in user's name and speciality from TV_StaticSettings.UserData, and the total
 * score from the game data loaded at login. All three values are written once in Initialize, then
 * the scene waits for the back button. Pause and resume go to NScene_Login.OnSessionPause, so the
 * doctor's session ends and restarts as it does on the login screen. The back button removes the
 * touch handler and opens the metamap with cameFrom_profile.
 */
using System;

using UnityEngine;

using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.core.events;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
using Assets.Scripts.com.dravazo.framewok.utils;

using Scripts.com.game.rentevel.database;

using Scripts.com.game.trivia_engine.configuration;
using Assets.Scripts.com.game.scenes.data;

namespace Assets.Scripts.com.game.scenes
{
	/// <summary>
	/// Profile of the signed-in doctor: name, speciality and total score, with a back button to the
	/// metamap.
	/// </summary>
	public class NScene_Profile : NBaseScene
	{
		#region CONSTRUCTORS
		public NScene_Profile ()
		{
		}
		#endregion CONSTRUCTORS

		#region PUBLIC_METHODS
		public override void Initialize ()
		{
			base.Initialize ();

			GameObject.Find("txt_ProfileName").GetComponent<TextMesh>().text = TV_StaticSettings.UserData.Name + " " + TV_StaticSettings.UserData.LastName;
			GameObject.Find("txt_ProfileSpeciality").GetComponent<TextMesh>().text = TV_StaticSettings.UserData.Speciality;
			// The score is computed once, so changes made while this scene is open are not shown.
			GameObject.Find("txt_ProfileScore").GetComponent<TextMesh>().text = TV_Database.Instance.GameData.Calculate_TotalScoreOfGame().ToString();

			AddEventListener(EnumNSceneFunctionalities.OnTouchCollider_Release, OnTouchHandler);
		}

		public override void OnApplicationPause(NApplicationPauseEvent pauseStatus)
		{
			NScene_Login.OnSessionPause(pauseStatus);
		}
		#endregion PUBLIC_METHODS

		#region PRIVATE_METHODS
		private void OnTouchHandler (EnumNSceneFunctionalities sFunc, dtNSceneArguments args)
		{
			if(args.Parameter.name == "btn_ProfileBack")
			{
				// The handler is removed before the scene change, so later touches no longer reach
				// this scene.
				RemoveEventListener(EnumNSceneFunctionalities.OnTouchCollider_Release, OnTouchHandler);
				NDynamicObject pm = new NDynamicObject();
				pm.Write<Boolean>("cameFrom_profile", true);
				WrapperReference.ChangeScene(NEnumScenes.TV_Metamap, pm);
			}
		}
		#endregion PRIVATE_METHODS
	}
}
