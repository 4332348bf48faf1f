/*
 * Runs the login screen as a state machine that Update steps. The panel grows in, a keyboard opens
 * for the first field, and each closed keyboard moves the login on, while replies from TV_Database
 * continue it through callbacks. A doctor goes from user name to password, SignIn, initial
 * configuration and game data. A visitor goes from access code to spectator sign-in, the doctor
 * list and a chosen doctor, then to the same configuration and game data. While a reply is awaited
 * the state is None, so Update and the buttons idle. Every refusal reopens a field, and on success
 * the panel shrinks and the metamap loads with from_login.
 */
using System;

using UnityEngine;

using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.core.events;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
using Assets.Scripts.com.dravazo.framewok.utils;

using Scripts.com.game.rentevel.data;
using Scripts.com.game.rentevel.database;
using Scripts.com.game.rentevel.database.game_data;

using Scripts.com.game.trivia_engine.configuration;
using Assets.Scripts.com.game.scenes.data;

namespace Assets.Scripts.com.game.scenes
{
	/// <summary>
	/// Login screen: a doctor types user name and password, a visitor types an access code and then
	/// the user name of the doctor to play for, or the game is played offline. On success it fills
	/// the session in TV_StaticSettings, starts it online and opens the metamap.
	/// </summary>
	public class NScene_Login : NBaseScene
	{
		#region PRIVATE_MEMBERS
		/// <summary>
		/// Seconds for the grow or shrink; at 30 frames per second, dt 1/30 divided by 0.5 adds
		/// about 0.067 a frame, so each transition takes 15 frames.
		/// </summary>
		private const float M_TRANSITION_TIME = 0.5f;
		private const string M_SHEET_DOCTORS = "doctores";
		private const string M_SHEET_VISITORS = "visitante";

		private GameObject mGOP_Login = null;
		private TextMesh mTM_UserName = null;
		private TextMesh mTM_Password = null;

		/// <summary>
		/// Only the cameFrom_metamap key is read, and it selects the logout path before the panel
		/// appears.
		/// </summary>
		private NDynamicObject mParameters = null;
		private EnumTV_LoginState mCurrentState;
		private EnumTV_LoginCharacter mLoginCharacter;
		private TouchScreenKeyboard mCurrentKeyboard;
		private float mLerpTime = 0;

		private string mUserName = string.Empty;
		private string mAccessCode = string.Empty;
		private string mSpectatorFullName = string.Empty;
		/// <summary>
		/// Filled by OnGetAllDoctors and searched by ChooseDoctor; it is null until the visitor's
		/// doctor list arrives.
		/// </summary>
		private dtTV_DBDoctors[] mDoctors = null;
		private dtTV_DBDoctors mChosenDoctor;
		#endregion PRIVATE_MEMBERS

		#region CONSTRUCTORS
		public NScene_Login ()
		{
		}

		public NScene_Login (NDynamicObject parameters)
		{
			mParameters = parameters;
		}
		#endregion CONSTRUCTORS

		#region PUBLIC_METHODS
		public override void Initialize ()
		{
			base.Initialize ();

			mGOP_Login = GameObject.Find("GOP_Login");
			mTM_UserName = GameObject.Find("txt_UserName").GetComponent<TextMesh>();
			mTM_Password = GameObject.Find("txt_Password").GetComponent<TextMesh>();
			// Starts at zero scale so the appear transition grows the panel from nothing.
			mGOP_Login.transform.localScale = Vector3.zero;

			mLoginCharacter = EnumTV_LoginCharacter.Doctor;
			mCurrentState = (mParameters != null && mParameters.HasProperty("cameFrom_metamap"))
				? EnumTV_LoginState.AppearScene_FromMetamap : EnumTV_LoginState.AppearScene;
		}

		public override void Update (float dt)
		{
			base.Update(dt);

			switch (mCurrentState)
			{
			case EnumTV_LoginState.AppearScene_FromMetamap:
				// Logout: the doctor's session ends and pauses here no longer report it.
				if(TV_StaticSettings.ConnectionStatus == EnumTV_ConnectionStatus.Online && TV_StaticSettings.UserData.IdDoctor > 0)
				{
					TV_Database.Instance.DB_RemoveSession(TV_StaticSettings.UserData.IdDoctor, (result) => {
						WrapperReference.Log("NScene_Login::DB_RemoveSession> The result is: " + result);
					});
				}
				// User data is cleared whether the game was online or not, so the next sign-in
				// starts from an empty record.
				TV_StaticSettings.UserData = new dtTV_UserData();
				mCurrentState = EnumTV_LoginState.AppearScene;
				break;
			case EnumTV_LoginState.AppearScene:
				if(Transition(dt))
				{
					mCurrentState = EnumTV_LoginState.InitializeInteraction;
				}
				break;
			case EnumTV_LoginState.InitializeInteraction:
				// This state lasts one frame, since OpenKeyboard moves on to the user name field;
				// the listener added here is removed only in GoToMetamap.
				AddEventListener(EnumNSceneFunctionalities.OnTouchCollider_Release, OnTouchHandler);
				OpenKeyboard(EnumTV_LoginState.Interaction_UserName);
				break;
			case EnumTV_LoginState.Interaction_UserName:
			case EnumTV_LoginState.Interaction_Password:
				// Both fields poll the same keyboard; UpdateKeyboard reads the state to tell which
				// field has closed.
				UpdateKeyboard();
				break;
			case EnumTV_LoginState.DisappearScene:
				// Transition shrinks the panel because the state is DisappearScene; the state
				// becomes None before the scene change, so later frames do nothing.
				if(Transition(dt))
				{
					mCurrentState = EnumTV_LoginState.None;
					NDynamicObject pm = new NDynamicObject();
					pm.Write<Boolean>("from_login", true);
					WrapperReference.ChangeScene(NEnumScenes.TV_Metamap, pm);
				}
				break;
			}
		}

		public override void OnApplicationPause(NApplicationPauseEvent pauseStatus)
		{
			// Shared with NScene_Profile through the static method, so both screens treat pause
			// the same way.
			OnSessionPause(pauseStatus);
		}

		/// <summary>
		/// Ends the signed-in doctor's session on pause and starts it again on resume.
		/// </summary>
		internal static void OnSessionPause(NApplicationPauseEvent pauseStatus)
		{
			// Nothing is sent unless a positive doctor id is signed in; offline play and logout
			// replace UserData with a new record.
			if(TV_StaticSettings.UserData.IdDoctor > 0)
			{
				switch (pauseStatus)
				{
				case NApplicationPauseEvent.InPause:
					TV_Database.Instance.DB_RemoveSession(TV_StaticSettings.UserData.IdDoctor, (result) => {
						WrapperReference.Log("NScene_Login::OnApplicationPause::DB_RemoveSessionGame> The result is: " + result);
					});
					break;
				case NApplicationPauseEvent.Playing:
					StartSession();
					break;
				}
			}
		}
		#endregion PUBLIC_METHODS

		#region PRIVATE_METHODS
		/// <summary>
		/// Grows the panel on appear and shrinks it on disappear; true once the time has passed.
		/// </summary>
		private bool Transition(float dt)
		{
			// Progress adds dt / 0.5 and is capped at 1; for example, dt 0.1 gives 0.2, 0.4 ...
			// 1.0 after five calls, scaling 0.2 to 1 on appear and 0.8 to 0 on disappear.
			mLerpTime += dt / M_TRANSITION_TIME;
			mLerpTime = mLerpTime >= 1.0f ? 1.0f : mLerpTime;
			float scale = mCurrentState == EnumTV_LoginState.DisappearScene ? 1.0f - mLerpTime : mLerpTime;
			mGOP_Login.transform.localScale = Vector3.one * scale;

			bool ended = mLerpTime >= 1.0f;
			if(ended)
			{
				// Reset on completion so the next transition starts from zero.
				mLerpTime = 0;
			}
			return ended;
		}

		private void OnTouchHandler (EnumNSceneFunctionalities sFunc, dtNSceneArguments args)
		{
			// Buttons count only while a field waits for text, not while a reply is awaited.
			if(mCurrentState != EnumTV_LoginState.Interaction_UserName && mCurrentState != EnumTV_LoginState.Interaction_Password)
			{
				return;
			}

			// Buttons are matched by the touched collider's name; any other name is ignored.
			switch(args.Parameter.name)
			{
			case "btn_Doctor":
				SetCharacter(EnumTV_LoginCharacter.Doctor);
				break;
			case "btn_Visitor":
				SetCharacter(EnumTV_LoginCharacter.Spectator);
				break;
			case "btn_Offline":
				// Offline play clears every session field and goes straight to the metamap without
				// any database call.
				TV_StaticSettings.IsPlayingOffline = true;
				TV_StaticSettings.LoginCharacter = EnumTV_LoginCharacter.Doctor;
				TV_StaticSettings.UserName_SignedIn = string.Empty;
				TV_StaticSettings.UserData = new dtTV_UserData();
				TV_StaticSettings.AccessCodeSpectator_SignedIn = string.Empty;
				GoToMetamap();
				break;
			}
		}

		/// <summary>
		/// Switching role clears all typed values and both texts, then restarts at the first field;
		/// mUserName is left as it is but is set again before use on either path.
		/// </summary>
		private void SetCharacter(EnumTV_LoginCharacter character)
		{
			mLoginCharacter = character;
			mAccessCode = string.Empty;
			mSpectatorFullName = string.Empty;
			mChosenDoctor = new dtTV_DBDoctors();
			mTM_UserName.text = string.Empty;
			mTM_Password.text = string.Empty;
			OpenKeyboard(EnumTV_LoginState.Interaction_UserName);
		}

		private void OpenKeyboard(EnumTV_LoginState field)
		{
			mCurrentState = field;
			// The keyboard's own input line is hidden; typed text is shown through the TextMesh
			// fields instead.
			TouchScreenKeyboard.hideInput = true;
			mCurrentKeyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false, false);
		}

		/// <summary>
		/// A refused entry reopens the given field; the scene stays in interaction.
		/// </summary>
		private void Refuse(EnumTV_LoginState field, string reason)
		{
			WrapperReference.Log("NScene_Login::Refuse> " + reason);
			OpenKeyboard(field);
		}

		/// <summary>
		/// When the keyboard closes, the first field is the doctor's user name or the visitor's
		/// access code; the second is the doctor's password or the user name of the doctor the
		/// visitor plays for.
		/// </summary>
		private void UpdateKeyboard()
		{
			// Waits while the keyboard is still open; a done or cancelled keyboard falls through
			// and its text is used.
			if(mCurrentKeyboard.active && !mCurrentKeyboard.done && !mCurrentKeyboard.wasCanceled)
			{
				return;
			}

			// The field is saved before the state becomes None, because Refuse and OpenKeyboard
			// need it to reopen or move on.
			EnumTV_LoginState field = mCurrentState;
			string text = mCurrentKeyboard.text;
			// Waits for a reply or for the next field.
			mCurrentState = EnumTV_LoginState.None;

			if(string.IsNullOrEmpty(text))
			{
				// An empty entry reopens the same field it came from.
				Refuse(field, "Empty field");
				return;
			}

			bool isDoctor = mLoginCharacter == EnumTV_LoginCharacter.Doctor;
			if(field == EnumTV_LoginState.Interaction_UserName)
			{
				mTM_UserName.text = text;
				if(isDoctor)
				{
					mUserName = text;
					OpenKeyboard(EnumTV_LoginState.Interaction_Password);
				}
				else
				{
					mAccessCode = text;
					// The visitor's first field is the access code; the user name TextMesh shows
					// it as typed.
					TV_Database.Instance.DB_SpectatorSignIn(M_SHEET_VISITORS, text, OnSpectatorSignedIn);
				}
			}
			else if(isDoctor)
			{
				// The password is shown as stars of equal length, so "abc" shows "***".
				mTM_Password.text = new string('*', text.Length);
				TV_Database.Instance.SignIn(M_SHEET_DOCTORS, mUserName, text, OnSignedIn);
			}
			else
			{
				ChooseDoctor(text);
			}
		}

		private void OnSignedIn(string userName, bool success)
		{
			if(!success)
			{
				// A failed sign-in reopens the user name field, and both texts keep their previous
				// values.
				Refuse(EnumTV_LoginState.Interaction_UserName, "Wrong user name or password");
				return;
			}
			LoadUser(mUserName);
		}

		private void OnSpectatorSignedIn(bool success, NDynamicObject data)
		{
			if(!success)
			{
				Refuse(EnumTV_LoginState.Interaction_UserName, "Wrong access code");
				return;
			}
			// Stored as "name lastname" for TV_StaticSettings.Spectator_FullName.
			mSpectatorFullName = data.Read<string>("name") + " " + data.Read<string>("lastname");
			TV_Database.Instance.DB_Spectator_GetAllDoctors(M_SHEET_DOCTORS, OnGetAllDoctors);
		}

		/// <summary>
		/// Lists the doctors in the second field; the visitor types the user name of one.
		/// </summary>
		private void OnGetAllDoctors(bool success, NDynamicObject data)
		{
			if(!success)
			{
				Refuse(EnumTV_LoginState.Interaction_UserName, "No doctors");
				return;
			}

			// The reply holds a count under "length" and entries under "0", "1", and so on; with a
			// count of 0 the array is empty and every typed name is refused.
			mDoctors = new dtTV_DBDoctors[data.Read<int>("length")];
			string list = string.Empty;
			for(int i = 0; i < mDoctors.Length; i++)
			{
				mDoctors[i] = data.Read<dtTV_DBDoctors>(i.ToString());
				list += mDoctors[i].UserName + ": " + mDoctors[i].Name + " " + mDoctors[i].LastName + "\n";
			}
			// The keyboard opens first, and then the list fills the password TextMesh, one "user:
			// name lastname" line per doctor.
			OpenKeyboard(EnumTV_LoginState.Interaction_Password);
			mTM_Password.text = list;
		}

		private void ChooseDoctor(string userName)
		{
			// The match is exact and case-sensitive, and the first match wins.
			for(int i = 0; i < mDoctors.Length; i++)
			{
				if(mDoctors[i].UserName == userName)
				{
					mChosenDoctor = mDoctors[i];
					LoadUser(userName);
					return;
				}
			}
			// An unknown name reopens the second field, and the list stays on screen.
			Refuse(EnumTV_LoginState.Interaction_Password, "Unknown doctor");
		}

		private void LoadUser(string userName)
		{
			// For a visitor this is the chosen doctor's user name, so the configuration and game
			// data loaded are that doctor's.
			mUserName = userName;
			TV_Database.Instance.DB_GetInitConfiguration(userName, M_SHEET_DOCTORS, OnGetInitConfiguration);
		}

		/// <summary>
		/// The session is written before the game data is parsed, since the parse stores it under
		/// UserData's user name.
		/// </summary>
		private void OnGetInitConfiguration(bool success, dtTV_InitialConfiguration configuration, dtTV_UserData userData)
		{
			if(!success)
			{
				Refuse(EnumTV_LoginState.Interaction_UserName, "No user data");
				return;
			}

			TV_StaticSettings.IsPlayingOffline = false;
			TV_StaticSettings.LoginCharacter = mLoginCharacter;
			TV_StaticSettings.UserName_SignedIn = mUserName;
			TV_StaticSettings.UserData = userData;
			TV_StaticSettings.InitialConfiguration = configuration;
			// Empty for a doctor login; StartSession turns an empty code into null.
			TV_StaticSettings.AccessCodeSpectator_SignedIn = mAccessCode;
			TV_StaticSettings.Spectator_FullName = mSpectatorFullName;
			TV_StaticSettings.Spectator_DoctorChoosedData = mChosenDoctor;

			// DB_GetGameData also replaces GameData with a fresh object before the request, so the
			// previous user's progress is gone even if this call fails.
			TV_Database.Instance.DB_GetGameData(TV_StaticSettings.SHEET_USER_DATABASE, mUserName, OnGetGameData);
		}

		private void OnGetGameData(bool success, NDynamicObject data)
		{
			if(!success)
			{
				Refuse(EnumTV_LoginState.Interaction_UserName, "No game data");
				return;
			}

			// A user who never played has no data, or a reply with success false.
			if(data != null && !(data.HasProperty("success") && !data.Read<bool>("success")))
			{
				TV_Database.Instance.GameData.ParseGameDataFromDatabase(data);
			}

			// The session is started only when the status is Online; the metamap opens either way.
			if(TV_StaticSettings.ConnectionStatus == EnumTV_ConnectionStatus.Online)
			{
				StartSession();
			}
			GoToMetamap();
		}

		private void GoToMetamap()
		{
			// The listener is removed so no button acts during the shrink, and mLerpTime is reset
			// so the shrink starts from full size.
			RemoveEventListener(EnumNSceneFunctionalities.OnTouchCollider_Release, OnTouchHandler);
			mLerpTime = 0;
			mCurrentState = EnumTV_LoginState.DisappearScene;
		}

		private static void StartSession()
		{
			// An empty access code is sent as null, so a doctor's session carries no code.
			string accessCode = TV_StaticSettings.AccessCodeSpectator_SignedIn == string.Empty ? null : TV_StaticSettings.AccessCodeSpectator_SignedIn;

			string userType = string.Empty;
			// On any platform not listed, userType stays empty.
			switch (Application.platform)
			{
			case RuntimePlatform.Android:
				userType = "android";
				break;
			case RuntimePlatform.IPhonePlayer:
				userType = "ios";
				break;
			case RuntimePlatform.OSXWebPlayer:
				userType = "osx_webplayer";
				break;
			case RuntimePlatform.WindowsWebPlayer:
				userType = "windows_web_player";
				break;
			case RuntimePlatform.WindowsPlayer:
				userType = "windows_player";
				break;
			case RuntimePlatform.WebGLPlayer:
				userType = "webgl_player";
				break;
			}

			// The result is only logged; a failed session start does not change the login.
			TV_Database.Instance.DB_ActiveSessionLogin(TV_StaticSettings.UserData.IdDoctor, accessCode, userType, (result) => {
				WrapperReference.Log("NScene_Login::DB_ActiveSessionLogin> The result is: " + result);
			});
		}
		#endregion PRIVATE_METHODS
	}
}
