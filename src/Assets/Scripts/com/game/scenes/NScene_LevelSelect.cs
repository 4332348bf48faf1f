/*
 * Shows a level chooser for the spectrum passed in by the previous scene, then either returns to
 * the metamap or starts the trivia game. The constructor reads the spectrum and the background
 * color. Initialize plays the appear animation, loads the spectrum's photo, gradient and label,
 * and fills in stars and scores for the five level containers from TV_Database. Tapping a
 * container toggles its focus marker and sets mLevelToGO, while the back or play button starts the
 * disappear animation and unhooks touch input. The scene change happens only in OnEndAnimation
 * once that animation ends, and mGoingToGame decides which scene to open.
 */
using System;

using UnityEngine;

using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.core.events;
using Assets.Scripts.com.dravazo.framewok.core.math;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
using Assets.Scripts.com.dravazo.framewok.components.animation;
using Assets.Scripts.com.dravazo.framewok.components.sound;

using Scripts.com.game.rentevel.data;
using Scripts.com.game.rentevel.database;
using Scripts.com.game.rentevel.database.game_data;
using Scripts.com.game.rentevel.persistence;

using Scripts.com.game.trivia_engine.configuration;

namespace Assets.Scripts.com.game.scenes
{
	public class NScene_LevelSelect : NBaseScene
	{
		private GameObject mGO_Decorations = null;
		private GameObject mGO_DecorationsText = null;
		private GameObject mGO_Gradient = null;
		private GameObject mGO_Photo = null;
		private GameObject mGOLS_LevelContainer_1 = null;
		private GameObject mGOLS_LevelContainer_2 = null;
		private GameObject mGOLS_LevelContainer_3 = null;
		private GameObject mGOLS_LevelContainer_4 = null;
		private GameObject mGOLS_LevelContainer_5 = null;
		private GameObject mGO_LS_Focus_1 = null;
		private GameObject mGO_LS_Focus_2 = null;
		private GameObject mGO_LS_Focus_3 = null;
		private GameObject mGO_LS_Focus_4 = null;
		private GameObject mGO_LS_Focus_5 = null;
		/// <summary>
		/// True only while a level is selected and its focus marker is shown; the play button does
		/// nothing while it is false.
		/// </summary>
		private bool mCanGoToGame = false;
		/// <summary>
		/// Set by the play button before the disappear animation, so OnEndAnimation opens the game
		/// instead of going back.
		/// </summary>
		private bool mGoingToGame = false;
		/// <summary>
		/// Kept so the back path can hand the same parameters on to the metamap scene.
		/// </summary>
		private NDynamicObject mParameters = null;
		private EnumTV_Spectrum mChoosedSpectrum;
		/// <summary>
		/// Starts at -1, so the first tap on any container always selects it; after that it holds a
		/// value from 1 to 5.
		/// </summary>
		private Int32 mLevelToGO = -1;

		private NAnimationController mAC_Master = null;
		private NSoundManager mSoundManager = null;


		#region CONSTRUCTORS
		/// <summary>
		/// Without parameters, the spectrum keeps its enum default and the first camera's
		/// background color is left unchanged.
		/// </summary>
		public NScene_LevelSelect(NDynamicObject parameters)
		{
			mParameters = parameters;

			if(mParameters != null)
			{
				mChoosedSpectrum = mParameters.Read<EnumTV_Spectrum>("spectrum");
				// Camera.allCameras[0] assumes at least one camera is active when the scene is
				// built.
				Camera.allCameras[0].backgroundColor
					= mParameters.Read<Color>("color");
			}
		}
		#endregion CONSTRUCTORS

		#region PUBLIC_METHODS
		public override void Initialize ()
		{
			base.Initialize ();

			// Create assets
			this.mSoundManager = NUnityUtils.CreateSoundManager (this.mUnityScene.gameObject, "rentevel_ss");

			// Reference our child objects
			mAC_Master = GameObject.Find("GOP_Master").GetComponent<NAnimationController>();
			mAC_Master.GotoState("anim_levelSelect_appear");
			// OnEndAnimation handles both steps: it moves to the idle state after appearing and
			// changes scene after disappearing.
			mAC_Master.AddEventListener(NEnumAnimationState.OnAnimationEnd, OnEndAnimation);
			// RandomClamp(1, 2) picks one of two numbered variants of the window-in sound.
			mSoundManager.PlaySound("sounds/ventana_in_" + NMath.RandomClamp(1, 2), false, 0.5f, true);

			mGOLS_LevelContainer_1 = GameObject.Find("spLS_LevelContainer_1");
			mGOLS_LevelContainer_2 = GameObject.Find("spLS_LevelContainer_2");
			mGOLS_LevelContainer_3 = GameObject.Find("spLS_LevelContainer_3");
			mGOLS_LevelContainer_4 = GameObject.Find("spLS_LevelContainer_4");
			mGOLS_LevelContainer_5 = GameObject.Find("spLS_LevelContainer_5");

			// Each container must have a child named spLS_Focus. All five markers start hidden, so
			// no level appears selected.
			mGO_LS_Focus_1 = NUnityUtils.GetChildFromParent(mGOLS_LevelContainer_1, "spLS_Focus");
			mGO_LS_Focus_2 = NUnityUtils.GetChildFromParent(mGOLS_LevelContainer_2, "spLS_Focus");
			mGO_LS_Focus_3 = NUnityUtils.GetChildFromParent(mGOLS_LevelContainer_3, "spLS_Focus");
			mGO_LS_Focus_4 = NUnityUtils.GetChildFromParent(mGOLS_LevelContainer_4, "spLS_Focus");
			mGO_LS_Focus_5 = NUnityUtils.GetChildFromParent(mGOLS_LevelContainer_5, "spLS_Focus");

			mGO_LS_Focus_1.SetActive(false);
			mGO_LS_Focus_2.SetActive(false);
			mGO_LS_Focus_3.SetActive(false);
			mGO_LS_Focus_4.SetActive(false);
			mGO_LS_Focus_5.SetActive(false);

			mGO_Decorations = GameObject.Find("GOP_Decorations");
			mGO_DecorationsText = NUnityUtils.GetChildFromParent(mGO_Decorations, "text");
			// The label comes from GetTextFromSpectrumEnum, which returns an empty string for any
			// value it has no case for.
			mGO_DecorationsText.GetComponent<TextMesh>().text = GetTextFromSpectrumEnum(mChoosedSpectrum);

			mGO_Photo = NUnityUtils.GetChildFromParent(mGO_Decorations, "go_photo");
			mGO_Gradient = GameObject.Find("spLS_gradient");

			SpriteRenderer gradient = mGO_Gradient.GetComponent<SpriteRenderer>();
			SpriteRenderer photo = mGO_Photo.GetComponent<SpriteRenderer>();

			// Two spectra share the same gradient sprite. Enum values without a case here keep
			// whatever sprites the scene already holds.
			switch (mChoosedSpectrum)
			{
			case EnumTV_Spectrum.Sensibio:
				photo.sprite = NUnityUtils.CreateSprite("rentevel/metamap/spMM_photo_sensibio");
				gradient.sprite = NUnityUtils.CreateSprite("rentevel/level_select/spLS_gradient_sensibio");
				break;
			case EnumTV_Spectrum.AtoDerm:
				photo.sprite = NUnityUtils.CreateSprite("rentevel/metamap/spMM_photo_atoderm");
				gradient.sprite = NUnityUtils.CreateSprite("rentevel/level_select/spLS_gradient_atoderm");
				break;
			case EnumTV_Spectrum.Cicabio:
				photo.sprite = NUnityUtils.CreateSprite("rentevel/metamap/spMM_photo_cicabio");
				gradient.sprite = NUnityUtils.CreateSprite("rentevel/level_select/spLS_gradient_cicabio");
				break;
			case EnumTV_Spectrum.Node:
				photo.sprite = NUnityUtils.CreateSprite("rentevel/metamap/spMM_photo_node");
				gradient.sprite = NUnityUtils.CreateSprite("rentevel/level_select/spLS_gradient_node_sebium");
				break;
			case EnumTV_Spectrum.PhotoDerm:
				photo.sprite = NUnityUtils.CreateSprite("rentevel/metamap/spMM_photo_photoderm");
				gradient.sprite = NUnityUtils.CreateSprite("rentevel/level_select/spLS_gradient_photoderm");
				break;
			case EnumTV_Spectrum.Sebium:
				photo.sprite = NUnityUtils.CreateSprite("rentevel/metamap/spMM_photo_sebium");
				gradient.sprite = NUnityUtils.CreateSprite("rentevel/level_select/spLS_gradient_node_sebium");
				break;
			case EnumTV_Spectrum.WhiteObjective:
				photo.sprite = NUnityUtils.CreateSprite("rentevel/metamap/spMM_photo_whiteObjective");
				gradient.sprite = NUnityUtils.CreateSprite("rentevel/level_select/spLS_gradient_whiteobjective");
				break;
			case EnumTV_Spectrum.Hydrabio:
				photo.sprite = NUnityUtils.CreateSprite("rentevel/metamap/spMM_photo_hydrabio");
				gradient.sprite = NUnityUtils.CreateSprite("rentevel/level_select/spLS_gradient_hydrabio");
				break;
			}

			// Set stars
			if(TV_Database.Instance != null)
			{
				// Each of the five calls reads one level's saved data for the chosen spectrum;
				// containers 1 to 5 map to levels One to Five.
				dtTV_DBSpectrum temp = TV_Database.Instance.GameData.GetSpectrumGameData(mChoosedSpectrum);

				SetStarsAndScoreByData(mGOLS_LevelContainer_1,
					temp.GetLevelGameData(EnumTV_GameLevel.One));
				SetStarsAndScoreByData(mGOLS_LevelContainer_2,
					temp.GetLevelGameData(EnumTV_GameLevel.Two));
				SetStarsAndScoreByData(mGOLS_LevelContainer_3,
					temp.GetLevelGameData(EnumTV_GameLevel.Three));
				SetStarsAndScoreByData(mGOLS_LevelContainer_4,
					temp.GetLevelGameData(EnumTV_GameLevel.Four));
				SetStarsAndScoreByData(mGOLS_LevelContainer_5,
					temp.GetLevelGameData(EnumTV_GameLevel.Five));
			}

			// Add events
			AddEventListener(EnumNSceneFunctionalities.OnTouchCollider_Release, OnTouchHandler);
		}

		/// <summary>
		/// Reacts to animations ending on the master controller; animation names not listed here
		/// are ignored.
		/// </summary>
		private void OnEndAnimation(NEnumAnimationState state, String animation)
		{
			switch (animation)
			{
			case "anim_levelSelect_appear":
				mAC_Master.GotoState("anim_levelSelect_stand");
				break;
			case "anim_levelSelect_dissappear":
				mAC_Master.GotoState("anim_levelSelect_hide");
				// mGoingToGame is false here when the back button started the disappear animation.
				if(!mGoingToGame)
				{
					WrapperReference.ChangeScene(Assets.Scripts.com.game.scenes.data.NEnumScenes.TV_Metamap,
						mParameters);
				}
				else
				{
					String accessCode = null;

					// An empty signed-in access code is sent as null.
					if(TV_StaticSettings.AccessCodeSpectator_SignedIn == String.Empty) accessCode = null;
					else accessCode = TV_StaticSettings.AccessCodeSpectator_SignedIn;

					// Save on persistence
					TV_Database.Instance.DB_ActiveSessionGame(TV_StaticSettings.UserData.IdDoctor, 
						accessCode, (Int32)mChoosedSpectrum, mLevelToGO, (result) => {
							WrapperReference.Log("NScene_Login::DB_ActiveSessionGame> The result is: " + result);
						});

					// The game scene receives the spectrum, the chosen level (1 to 5) and a flag
					// telling it the player came from this scene.
					NDynamicObject settingsGame = new NDynamicObject();
					settingsGame.Write<EnumTV_Spectrum>("spectrum", mChoosedSpectrum);
					settingsGame.Write<Int32>("level", mLevelToGO);
					settingsGame.Write<Boolean>("cameFrom_levelSelect", true);

					// Go to game with the chosen spectrum and level
					WrapperReference.ChangeScene(Assets.Scripts.com.game.scenes.data.NEnumScenes.TV_TriviaGame,
						settingsGame);
				}
				break;
			}
		}

		/// <summary>
		/// Shows star N when LevelStars, cast to Byte, is at least N. For example, 2 stars turns on
		/// spLS_Star_1 and spLS_Star_2 and hides spLS_Star_3. The score text shows the plain
		/// number.
		/// </summary>
		private void SetStarsAndScoreByData(GameObject go, dtTV_DBLevel level_data)
		{
			NUnityUtils.GetChildFromParent(go, "spLS_Star_1").SetActive((Byte)level_data.LevelStars >= 1);
			NUnityUtils.GetChildFromParent(go, "spLS_Star_2").SetActive((Byte)level_data.LevelStars >= 2);
			NUnityUtils.GetChildFromParent(go, "spLS_Star_3").SetActive((Byte)level_data.LevelStars >= 3);
			NUnityUtils.GetChildFromParent(go, "text_score").GetComponent<TextMesh>().text = level_data.Score.ToString();
		}

		/// <summary>
		/// Dispatches on the name of the touched object, so container and button names in the scene
		/// must match these strings exactly.
		/// </summary>
		private void OnTouchHandler (EnumNSceneFunctionalities sFunc, dtNSceneArguments args)
		{
			switch(((UnityEngine.Object)args.Parameter).name)
			{
			case "spLS_LevelContainer_1":
				// Tapping a different level always selects it, while tapping the current level
				// flips its selection. Trace from mLevelToGO -1: tapping 1 gives true. Tapping 1
				// again gives !true || !true = false and hides the focus. A third tap gives true
				// again. mLevelToGO stays 1 even while deselected.
				mCanGoToGame = !(mLevelToGO == 1) || !mCanGoToGame;
				mLevelToGO = 1;
				mGO_LS_Focus_1.SetActive(mCanGoToGame);
				mGO_LS_Focus_2.SetActive(false);
				mGO_LS_Focus_3.SetActive(false);
				mGO_LS_Focus_4.SetActive(false);
				mGO_LS_Focus_5.SetActive(false);

				mSoundManager.PlaySound("sounds/seleccion_nivel", false, 1.0f, true);
				break;
			case "spLS_LevelContainer_2":
				// Same toggle rule as container 1, applied to level 2. Every other focus marker is
				// hidden, so at most one shows at a time.
				mCanGoToGame = !(mLevelToGO == 2) || !mCanGoToGame;
				mLevelToGO = 2;

				mGO_LS_Focus_1.SetActive(false);
				mGO_LS_Focus_2.SetActive(mCanGoToGame);
				mGO_LS_Focus_3.SetActive(false);
				mGO_LS_Focus_4.SetActive(false);
				mGO_LS_Focus_5.SetActive(false);

				mSoundManager.PlaySound("sounds/seleccion_nivel", false, 1.0f, true);
				break;
			case "spLS_LevelContainer_3":
				mCanGoToGame = !(mLevelToGO == 3) || !mCanGoToGame;
				mLevelToGO = 3;
				mGO_LS_Focus_1.SetActive(false);
				mGO_LS_Focus_2.SetActive(false);
				mGO_LS_Focus_3.SetActive(mCanGoToGame);
				mGO_LS_Focus_4.SetActive(false);
				mGO_LS_Focus_5.SetActive(false);

				mSoundManager.PlaySound("sounds/seleccion_nivel", false, 1.0f, true);
				break;
			case "spLS_LevelContainer_4":
				mCanGoToGame = !(mLevelToGO == 4) || !mCanGoToGame;
				mLevelToGO = 4;
				mGO_LS_Focus_1.SetActive(false);
				mGO_LS_Focus_2.SetActive(false);
				mGO_LS_Focus_3.SetActive(false);
				mGO_LS_Focus_4.SetActive(mCanGoToGame);
				mGO_LS_Focus_5.SetActive(false);

				mSoundManager.PlaySound("sounds/seleccion_nivel", false, 1.0f, true);
				break;
			case "spLS_LevelContainer_5":
				mCanGoToGame = !(mLevelToGO == 5) || !mCanGoToGame;
				mLevelToGO = 5;
				mGO_LS_Focus_1.SetActive(false);
				mGO_LS_Focus_2.SetActive(false);
				mGO_LS_Focus_3.SetActive(false);
				mGO_LS_Focus_4.SetActive(false);
				mGO_LS_Focus_5.SetActive(mCanGoToGame);

				mSoundManager.PlaySound("sounds/seleccion_nivel", false, 1.0f, true);
				break;
			// Removing the listener stops further taps while the disappear animation runs. Because
			// mGoingToGame is still false, OnEndAnimation then goes back to the metamap.
			case "spLS_BackButton":
				mSoundManager.PlaySound("sounds/ventana_out", false, 0.5f, true);
				mAC_Master.GotoState("anim_levelSelect_dissappear");
				RemoveEventListener(EnumNSceneFunctionalities.OnTouchCollider_Release, OnTouchHandler);
				break;
			case "spLS_PlayButton":
				// Ignored unless a level is currently selected, so a deselected level cannot be
				// started.
				if(mCanGoToGame)
				{
					mGoingToGame = true;
					mAC_Master.GotoState("anim_levelSelect_dissappear");
					mSoundManager.PlaySound("sounds/ventana_in_" + NMath.RandomClamp(1, 2), false, 0.5f, true);
					mSoundManager.PlaySound("sounds/seleccion_nivel", false, 1.0f, true);
					// The background turns white before the transition to the game.
					Camera.allCameras[0].backgroundColor = Color.white;
					RemoveEventListener(EnumNSceneFunctionalities.OnTouchCollider_Release, OnTouchHandler);
				}
				break;
			}
		}

		public override void Update (float dt)
		{
			base.Update(dt);
		}

		internal override void DestroyScene()
		{
			base.DestroyScene();
		}

		/// <summary>
		/// Runs only when the stored user id is above zero. Pausing removes the session record, and
		/// resuming writes a login session record tagged with the platform.
		/// </summary>
		public override void OnApplicationPause(NApplicationPauseEvent pauseStatus)
		{
			if(TV_StaticSettings.UserData.IdDoctor > 0)
			{
				switch (pauseStatus)
				{
				case NApplicationPauseEvent.InPause:
					// Remove from persistence
					TV_Database.Instance.DB_RemoveSession(TV_StaticSettings.UserData.IdDoctor, (result) => {
						WrapperReference.Log("NScene_Login::OnApplicationPause::DB_RemoveSessionGame> The result is: " + result);
					});
					break;
				case NApplicationPauseEvent.Playing:
					// Save on persistence
					String acustring = String.Empty;
					// Platforms without a case send an empty string.
					switch (Application.platform)
					{
					case RuntimePlatform.Android:
						acustring = "android";
						break;
					case RuntimePlatform.IPhonePlayer:
						acustring = "ios";
						break;
					case RuntimePlatform.OSXWebPlayer:
						acustring = "osx_webplayer";
						break;
					case RuntimePlatform.WindowsWebPlayer:
						acustring = "windows_web_player";
						break;
					case RuntimePlatform.WindowsPlayer:
						acustring = "windows_player";
						break;
					case RuntimePlatform.WebGLPlayer:
						acustring = "webgl_player";
						break;
					}

					String accessCode = null;

					if(TV_StaticSettings.AccessCodeSpectator_SignedIn == String.Empty) accessCode = null;
					else accessCode = TV_StaticSettings.AccessCodeSpectator_SignedIn;

					TV_Database.Instance.DB_ActiveSessionLogin(TV_StaticSettings.UserData.IdDoctor, accessCode, acustring, (result) => {
						WrapperReference.Log("NScene_Login::OnApplicationPause::DB_ActiveSessionLogin> The result is: " + result);
					});
					break;
				}
			}
		}

		/// <summary>
		/// Maps each spectrum value to its display label; values without a case return
		/// String.Empty.
		/// </summary>
		private static String GetTextFromSpectrumEnum(EnumTV_Spectrum spectrum)
		{
			String temp = String.Empty;

			switch (spectrum)
			{
			case EnumTV_Spectrum.Sensibio:
				temp = "Sensibio";
				break;
			case EnumTV_Spectrum.AtoDerm:
				temp = "Atoderm";
				break;
			case EnumTV_Spectrum.Cicabio:
				temp = "Cicabio";
				break;
			case EnumTV_Spectrum.Node:
				temp = "Node";
				break;
			case EnumTV_Spectrum.PhotoDerm:
				temp = "Photoderm";
				break;
			case EnumTV_Spectrum.Sebium:
				temp = "Sebium";
				break;
			case EnumTV_Spectrum.WhiteObjective:
				temp = "White Objective";
				break;
			case EnumTV_Spectrum.Hydrabio:
				temp = "Hydrabio";
				break;
			case EnumTV_Spectrum.Nine:
				temp = "Nine";
				break;
			case EnumTV_Spectrum.Ten:
				temp = "Ten";
				break;
			case EnumTV_Spectrum.Eleven:
				temp = "Eleven";
				break;
			case EnumTV_Spectrum.Twelve:
				temp = "Twelve";
				break;
			}
			return temp;
		}

		#endregion PUBLIC_METHODS
	}
}
