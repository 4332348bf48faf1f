/*
 * Runs the map scene. It shows eight spectrum panels, each with its summed level score, a HUD with
 * the signed-in name, and touch targets that lead to level select, login, profile, a notifications
 * popup and a ranking popup. Initialize wires the animation-end listeners and lays out the screen;
 * Initialize_Partial then sets up both popups and starts the data requests, whose callbacks build
 * rows by cloning hidden template rows. Each release touch reaches OnTouchHandler, which first
 * passes it to the profile, notification and ranking handlers, and only then handles spectrum and
 * logout taps, and those only when no popup is open. Scene changes happen in animation-end
 * listeners, not in the touch handlers. Each frame, Update polls for unseen notifications while no
 * popup is open and scrolls whichever list is open; mCurrentPopUp, canTouch and mScrollableStatus
 * are shared by both popups and gate every touch.
 */
namespace Assets.Scripts.com.game.scenes {
	using global::System;
	using global::System.Collections;
	using global::System.Collections.Generic;
	
	using global::UnityEngine;
	
	using Assets.Scripts.com.game.scenes.data;
	using Assets.Scripts.com.dravazo.framework.core.input.touch;
	using Assets.Scripts.com.dravazo.framewok;
	using Assets.Scripts.com.dravazo.framewok.components.animation;
	using Assets.Scripts.com.dravazo.framewok.components.sound;
	using Assets.Scripts.com.dravazo.framewok.core;
	using Assets.Scripts.com.dravazo.framewok.core.events;
	using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
	using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
	using Assets.Scripts.com.dravazo.framewok.core.math;
	using Assets.Scripts.com.dravazo.framewok.utils;
	
	using global::Scripts.com.game.rentevel.data;
	using global::Scripts.com.game.rentevel.database;
	using global::Scripts.com.game.rentevel.database.game_data;
	using global::Scripts.com.game.rentevel.persistence;
	using global::Scripts.com.game.trivia_engine.configuration;
	
	public class NScene_Metamap : NBaseScene {
		#region Private Variables
		
		/// <summary>
		/// Root of the scene. Its controller, mAC_Metamap, plays every screen-wide transition,
		/// including the popup open and close animations, and its children hold the popups and row
		/// templates.
		/// </summary>
		private GameObject mGOP_Metamap;
		
		private GameObject mGOP_HudMaster;
		private GameObject mGOP_Spectrums;
		
		private GameObject mGO_Hud;
		private GameObject mGO_Text;
		
		private NAnimationController mAC_Metamap;
		
		/// <summary>
		/// One controller per spectrum panel. Each plays hide, disappear, show and stand states,
		/// and the end of its show animation is what moves the game to level select.
		/// </summary>
		private NAnimationController mAC_Sensibio;
		private NAnimationController mAC_Atoderm;
		private NAnimationController mAC_Photoderm;
		private NAnimationController mAC_Cicabio;
		private NAnimationController mAC_Sebium;
		private NAnimationController mAC_Node;
		private NAnimationController mAC_WhiteObjective;
		private NAnimationController mAC_Hydrabio;
		
		/// <summary>
		/// Parameters for the level-select scene. OnTouchHandler fills it with the tapped spectrum,
		/// and that panel's show-end listener adds the color just before the scene change. It stays
		/// null until a spectrum is tapped.
		/// </summary>
		private NDynamicObject mPM_NextLevel;
		
		/// <summary>
		/// Parameters passed into this scene; null when the parameterless constructor is used. The
		/// keys read here are from_login, from_game, cameFrom_profile and spectrum.
		/// </summary>
		private NDynamicObject mPM_Incoming;
		
		// MUSIC AND FX
		private NSoundManager mSoundManager;
		
		#endregion
		
		
		#region Notifications
		private GameObject NewNotificationCounter;
		
		private GameObject NewNotificationCounterBg;
		
		/// <summary>
		/// Seconds since the last poll for the unseen-notification count. It only grows while no
		/// popup is open.
		/// </summary>
		private float checkForNewNotificationTimer;
		
		/// <summary>
		/// DIRECTORS
		/// </summary>
		//PopUp
		private GameObject mNotificationPopUp;
		
		/// <summary>
		/// The row template is kept inactive and cloned once per notification. mNotificationContent
		/// is the parent that scrolls, and every clone is placed under it.
		/// </summary>
		private GameObject mNotificationRowFormat;
		private GameObject mNotificationContent;
		/// <summary>
		/// Notifications[i] is placed at NotificationsRowsLocalPositions[i] and has id
		/// NotificationsIdList[i]. All three lists are cleared and refilled together, so their
		/// indices stay matched.
		/// </summary>
		private List<GameObject> Notifications;
		private List<Vector3> NotificationsRowsLocalPositions;
		
		private GameObject NewNotificationCount;
		
		// Id for the notification
		//Needed to know the seen not seen notifications
		private List<int> NotificationsIdList;
		
		// Number od not seen notifications
		private int notSeenNotifications;
		
		//VARIABLES 
		private GameObject mNotificationCamera;
		/// <summary>
		/// Highest local y the notification content may scroll to; 0 when the list is empty.
		/// </summary>
		private float notificationContentLimitY;
		
		private NAnimationController mAC_Notification;
		
		#endregion
		
		//End Notifications DIRECTOR
		
		#region Ranking
		
		private GameObject mRanking;
		private GameObject mRankingPopUp;
		
		private GameObject mLabels;
		private GameObject mRankingPopUpContent;
		private GameObject mBackButton;
		private GameObject mRankingPopUpBg;
		
		/// <summary>
		/// Rankings[i] goes to RankingsLocalPositions[i]. Rows are only ever appended, so the two
		/// lists grow in step.
		/// </summary>
		private List<Vector3> RankingsLocalPositions;
		private List<GameObject> Rankings;
		/// <summary>
		/// Extra row under the ranking popup, outside the scrolled content, showing the signed-in
		/// user's own name, place and score.
		/// </summary>
		private GameObject Yo;
		
		private GameObject mRankingRowFormat;
		private GameObject mRankingCamera;
		/// <summary>
		/// Upper scroll bound for the ranking content: 0.4 for each row beyond the fifteenth.
		/// </summary>
		private float rankingContentLimitY;
		/// <summary>
		/// Set once the ranking passes 15 rows and not cleared anywhere in this class.
		/// </summary>
		private bool canScrollRanking;
		
		#endregion
		
		/// <summary>
		/// Shared dimmer behind whichever popup is open. Its loader child stays visible until that
		/// popup's open animation ends.
		/// </summary>
		private GameObject mActivePopUpBg;
		
		private GameObject mActivePopUpLoaderAnim;
		
		/// <summary>
		/// State of the drag machine in scrollMovement, shared by both popups. OnTouchHandler
		/// ignores every touch while it is Scrolling.
		/// </summary>
		private NEnum_ScrollablePopUpStatus mScrollableStatus;
		/// <summary>
		/// Anchor of the current drag: the touch point, plus the content y at that moment (next
		/// field). The content follows the touch's offset from this point.
		/// </summary>
		private Vector2 firstTouchPosition;
		private float initialYContentPosition;
		
		/// <summary>
		/// Colors handed to level select. Channel values on a 0–255 scale are divided by 255 into
		/// Unity's 0–1 range, so 236 / 255 is about 0.925.
		/// </summary>
		public static readonly Color Sensibio_Color = new Color(236 / 255.0f, 15 / 255.0f, 105 / 255.0f);
		public static readonly Color Atoderm_Color = new Color(0 / 255.0f, 117 / 255.0f, 164 / 255.0f);
		public static readonly Color Photoderm_Color = new Color(249 / 255.0f, 165 / 255.0f, 26 / 255.0f);
		public static readonly Color Cicabio_Color = new Color(98 / 255.0f, 52 / 255.0f, 128 / 255.0f);
		public static readonly Color Sebium_Color = new Color(129 / 255.0f, 196 / 255.0f, 91 / 255.0f);
		public static readonly Color Node_Color = new Color(0 / 255.0f, 139 / 255.0f, 68 / 255.0f);
		public static readonly Color WhiteObjective_Color = new Color(165 / 255.0f, 174 / 255.0f, 180 / 255.0f);
		public static readonly Color Hydrabio_Color = new Color(0 / 255.0f, 157 / 255.0f, 224 / 255.0f);
		
		
		#region Profile
		private GameObject mGOP_DoctorInfo;
		private GameObject mPlace;
		private GameObject mScore;
		
		private GameObject mDoctorProfile;
		private GameObject mNotifications;
		
		/// <summary>
		/// Whether the notification list may scroll. It is true only when there are five or more
		/// rows.
		/// </summary>
		private bool canScroll;
		private bool canRequest;
		/// <summary>
		/// False while a popup open or close animation runs, so touches are ignored until the
		/// animation-end handler sets it back. It also starts false, until Initialize_Partial sets
		/// it.
		/// </summary>
		private bool canTouch;
		
		#endregion
		
		#region PopUps
		
		/// <summary>
		/// Which popup is open: None, Notifications or ScorePoints (the ranking). Any value but
		/// None blocks spectrum and logout taps and stops notification polling.
		/// </summary>
		private NEnum_PopUps mCurrentPopUp;
		#endregion PopUps
		
		/// <summary>
		/// Leaves mPM_Incoming null, so Initialize shows the map at rest without a transition and
		/// starts every panel hidden.
		/// </summary>
		public NScene_Metamap() {
		}
		
		public NScene_Metamap(NDynamicObject parameters) {
			mPM_Incoming = parameters;
		}
		
		/// <summary>
		/// Builds the whole scene in one pass, and the order matters. Listeners go on before the
		/// first transition starts. The HUD is fitted before the spectrum layout reads its size.
		/// Initialize_Partial runs last because it needs mGOP_Metamap and mGO_Hud.
		/// </summary>
		public override void Initialize() {
			base.Initialize();
			
			mSoundManager = NUnityUtils.CreateSoundManager(mUnityScene.gameObject, "rentevel_ss");
			
			mGOP_Metamap = GameObject.Find("GOP_Metamap");
			mAC_Metamap = mGOP_Metamap.GetComponent<NAnimationController>();
			
			// Registered before the first GotoState below, so the end of the appear transition is
			// caught. Each case switches to a rest state so the transition does not play again.
			// Leaving through disappear marks cameFrom_metamap for the login scene. Every
			// animation name is also passed on to the profile, notification and ranking end
			// handlers.
			mAC_Metamap.AddEventListener(
			NEnumAnimationState.OnAnimationEnd,
			delegate(NEnumAnimationState state, string animation) {
				switch(animation) {
					case "AC_Metamap_Transition_appear":
						mAC_Metamap.GotoState("AC_Metamap_Transition_stand");
						break;
					case "AC_Metamap_Transition_disappear":
						mAC_Metamap.GotoState("AC_Metamap_Transition_hide");
						NDynamicObject pm = new NDynamicObject();
						pm.Write("cameFrom_metamap", true);
						WrapperReference.ChangeScene(NEnumScenes.TV_Login, pm);
						break;
				}
				OnAnimationEnd_Metamap_Partial(state,animation);
			});
			
			// Arriving from login or a game plays the appear transition with a sound picked by
			// NMath.RandomClamp(1, 2). Any other incoming parameters are checked for a return from
			// the profile, and no parameters at all go straight to rest.
			if (mPM_Incoming != null) {
				if (mPM_Incoming.HasProperty("from_login") || mPM_Incoming.HasProperty("from_game")) {
					mAC_Metamap.GotoState("AC_Metamap_Transition_appear");
					mSoundManager.PlaySound("sounds/ventana_in_" + NMath.RandomClamp(1, 2));
				}
				else {
					checkComingFrom_Partial();
				}
			}
			else {
				mAC_Metamap.GotoState("AC_Metamap_Transition_stand");
			}
			
			mGOP_Spectrums = GameObject.Find("GOP_Spectrums");
			mGOP_HudMaster = GameObject.Find("GOP_HudMaster");
			mGO_Hud = NUnityUtils.GetChildFromParent(mGOP_HudMaster, "spMM_hud");
			mGO_Text = NUnityUtils.GetChildFromParent(mGO_Hud, "text");
			
			mAC_Sensibio = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_sensibio").GetComponent<NAnimationController>();
			mAC_Atoderm = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_atoderm").GetComponent<NAnimationController>();
			mAC_Photoderm = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_photoderm").GetComponent<NAnimationController>();
			mAC_Cicabio = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_cicabio").GetComponent<NAnimationController>();
			mAC_Sebium = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_sebium").GetComponent<NAnimationController>();
			mAC_Node = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_node").GetComponent<NAnimationController>();
			mAC_WhiteObjective = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_whiteObjective").GetComponent<NAnimationController>();
			mAC_Hydrabio = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_hydrabio").GetComponent<NAnimationController>();
			
			//Set the hydrabio campaign active and inactive acording to the TV_StaticSettings.CampaignIsActive boolean
            if (TV_StaticSettings.CampaignIsActive != true)
                NUnityUtils.GetChildFromNestedParents(mGOP_Spectrums, "spMM_content_hydrabio_campaign").SetActive(false);
            
            // Each panel has a txt_score child.
            TextMesh mAC_Sensibio_txt_score = NUnityUtils.GetChildFromParent(mAC_Sensibio.gameObject, "txt_score").GetComponent<TextMesh>();
			TextMesh mAC_Atoderm_txt_score = NUnityUtils.GetChildFromParent(mAC_Atoderm.gameObject, "txt_score").GetComponent<TextMesh>();
			TextMesh mAC_Photoderm_txt_score = NUnityUtils.GetChildFromParent(mAC_Photoderm.gameObject, "txt_score").GetComponent<TextMesh>();
			TextMesh mAC_Cicabio_txt_score = NUnityUtils.GetChildFromParent(mAC_Cicabio.gameObject, "txt_score").GetComponent<TextMesh>();
			TextMesh mAC_Sebium_txt_score = NUnityUtils.GetChildFromParent(mAC_Sebium.gameObject, "txt_score").GetComponent<TextMesh>();
			TextMesh mAC_Node_txt_score = NUnityUtils.GetChildFromParent(mAC_Node.gameObject, "txt_score").GetComponent<TextMesh>();
			TextMesh mAC_WhiteObjective_txt_score = NUnityUtils.GetChildFromParent(mAC_WhiteObjective.gameObject, "txt_score").GetComponent<TextMesh>();
			TextMesh mAC_Hydrabio_txt_score = NUnityUtils.GetChildFromParent(mAC_Hydrabio.gameObject, "txt_score").GetComponent<TextMesh>();
			
			// The text is the spectrum's summed level score, passed through
			// NCommon.GetDigitsByValue with 5.
			mAC_Sensibio_txt_score.text = NCommon.GetDigitsByValue(GetTotalScoreFromSpectrum(EnumTV_Spectrum.Sensibio), 5);
			mAC_Atoderm_txt_score.text = NCommon.GetDigitsByValue(GetTotalScoreFromSpectrum(EnumTV_Spectrum.AtoDerm), 5);
			mAC_Photoderm_txt_score.text = NCommon.GetDigitsByValue(GetTotalScoreFromSpectrum(EnumTV_Spectrum.PhotoDerm), 5);
			mAC_Cicabio_txt_score.text = NCommon.GetDigitsByValue(GetTotalScoreFromSpectrum(EnumTV_Spectrum.Cicabio), 5);
			mAC_Sebium_txt_score.text = NCommon.GetDigitsByValue(GetTotalScoreFromSpectrum(EnumTV_Spectrum.Sebium), 5);
			mAC_Node_txt_score.text = NCommon.GetDigitsByValue(GetTotalScoreFromSpectrum(EnumTV_Spectrum.Node), 5);
			mAC_WhiteObjective_txt_score.text = NCommon.GetDigitsByValue(GetTotalScoreFromSpectrum(EnumTV_Spectrum.WhiteObjective), 5);
			mAC_Hydrabio_txt_score.text = NCommon.GetDigitsByValue(GetTotalScoreFromSpectrum(EnumTV_Spectrum.Hydrabio), 5);
			
			// A spectrum key in the incoming parameters marks a return for one known spectrum.
			// Only then does that single panel play disappear; without the key, every panel starts
			// hidden. The Sensibio default is never used on its own, because fromWin stays false
			// unless the key was read.
			bool fromWin = false;
			EnumTV_Spectrum possibleSpectrum = EnumTV_Spectrum.Sensibio;
			if (mPM_Incoming != null) {
				if (mPM_Incoming.HasProperty("spectrum")) {
					possibleSpectrum = mPM_Incoming.Read<EnumTV_Spectrum>("spectrum");
					fromWin = true;
				}
			}
			
			#region pop up animation
			if (!fromWin) {
				mAC_Sensibio.GotoState("anim_metamap_hide");
				mAC_Atoderm.GotoState("anim_metamap_hide");
				mAC_Photoderm.GotoState("anim_metamap_hide");
				mAC_Cicabio.GotoState("anim_metamap_hide");
				mAC_Sebium.GotoState("anim_metamap_hide");
				mAC_Node.GotoState("anim_metamap_hide");
				mAC_WhiteObjective.GotoState("anim_metamap_hide");
				mAC_Hydrabio.GotoState("anim_metamap_hide");
			}
			else {
				switch (possibleSpectrum) {
					case EnumTV_Spectrum.Sensibio:
						mAC_Sensibio.GotoState("anim_metamap_disappear");
						break;
					
					case EnumTV_Spectrum.AtoDerm:
						mAC_Atoderm.GotoState("anim_metamap_disappear");
						break;
					
					case EnumTV_Spectrum.PhotoDerm:
						mAC_Photoderm.GotoState("anim_metamap_disappear");
						break;
					
					case EnumTV_Spectrum.Cicabio:
						mAC_Cicabio.GotoState("anim_metamap_disappear");
						break;
					
					case EnumTV_Spectrum.Sebium:
						mAC_Sebium.GotoState("anim_metamap_disappear");
						break;
					
					case EnumTV_Spectrum.Node:
						mAC_Node.GotoState("anim_metamap_disappear");
						break;
					
					case EnumTV_Spectrum.WhiteObjective:
						mAC_WhiteObjective.GotoState("anim_metamap_disappear");
						break;
					
					case EnumTV_Spectrum.Hydrabio:
						mAC_Hydrabio.GotoState("anim_metamap_disappear");
						break;
				}
			}
			#endregion
			
			// Fires after the show animation that a tap started in OnTouchHandler. By then
			// mPM_NextLevel already holds the spectrum, so adding this panel's color completes the
			// parameters for TV_LevelSelect. The eight listeners differ only in controller and
			// color.
			mAC_Sensibio.AddEventListener(NEnumAnimationState.OnAnimationEnd,
			delegate(NEnumAnimationState state, string animation) {
				switch (animation) {
					case "anim_metamap_show":
						mAC_Sensibio.GotoState("anim_metamap_stand");
						mPM_NextLevel.Write<Color>("color", Sensibio_Color);
						WrapperReference.ChangeScene(NEnumScenes.TV_LevelSelect, mPM_NextLevel);
						break;
				}
			});
			
			mAC_Atoderm.AddEventListener(NEnumAnimationState.OnAnimationEnd,
			delegate(NEnumAnimationState state, string animation) {
				switch (animation) {
					case "anim_metamap_show":
						mAC_Atoderm.GotoState("anim_metamap_stand");
						mPM_NextLevel.Write<Color>("color", Atoderm_Color);
						WrapperReference.ChangeScene(NEnumScenes.TV_LevelSelect, mPM_NextLevel);
						break;
				}
			});
			
			mAC_Photoderm.AddEventListener(NEnumAnimationState.OnAnimationEnd,
			delegate(NEnumAnimationState state, string animation) {
				switch (animation) {
					case "anim_metamap_show":
						mAC_Photoderm.GotoState("anim_metamap_stand");
						mPM_NextLevel.Write<Color>("color", Photoderm_Color);
						WrapperReference.ChangeScene(NEnumScenes.TV_LevelSelect, mPM_NextLevel);
						break;
				}
			});
			
			mAC_Cicabio.AddEventListener(NEnumAnimationState.OnAnimationEnd,
			delegate(NEnumAnimationState state, string animation) {
				switch (animation) {
					case "anim_metamap_show":
						mAC_Cicabio.GotoState("anim_metamap_stand");
						mPM_NextLevel.Write<Color>("color", Cicabio_Color);
						WrapperReference.ChangeScene(NEnumScenes.TV_LevelSelect, mPM_NextLevel);
						break;
				}
			});
			
			mAC_Sebium.AddEventListener(NEnumAnimationState.OnAnimationEnd,
			delegate(NEnumAnimationState state, string animation) {
				switch (animation) {
					case "anim_metamap_show":
						mAC_Sebium.GotoState("anim_metamap_stand");
						mPM_NextLevel.Write<Color>("color", Sebium_Color);
						WrapperReference.ChangeScene(NEnumScenes.TV_LevelSelect, mPM_NextLevel);
						break;
				}
			});
			
			mAC_Node.AddEventListener(NEnumAnimationState.OnAnimationEnd,
			delegate(NEnumAnimationState state, string animation) {
				switch (animation) {
					case "anim_metamap_show":
						mAC_Node.GotoState("anim_metamap_stand");
						mPM_NextLevel.Write<Color>("color", Node_Color);
						WrapperReference.ChangeScene(NEnumScenes.TV_LevelSelect, mPM_NextLevel);
						break;
				}
			});
			
			mAC_WhiteObjective.AddEventListener(NEnumAnimationState.OnAnimationEnd,
			delegate(NEnumAnimationState state, string animation) {
				switch (animation) {
					case "anim_metamap_show":
						mAC_WhiteObjective.GotoState("anim_metamap_stand");
						mPM_NextLevel.Write<Color>("color", WhiteObjective_Color);
						WrapperReference.ChangeScene(NEnumScenes.TV_LevelSelect, mPM_NextLevel);
						break;
				}
			});
			
			mAC_Hydrabio.AddEventListener(NEnumAnimationState.OnAnimationEnd,
			delegate(NEnumAnimationState state, string animation) {
				switch (animation) {
					case "anim_metamap_show":
						mAC_Hydrabio.GotoState("anim_metamap_stand");
						mPM_NextLevel.Write<Color>("color", Hydrabio_Color);
						WrapperReference.ChangeScene(NEnumScenes.TV_LevelSelect, mPM_NextLevel);
						break;
				}
			});
			
			// Offline play shows a fixed message instead of a name. A Spectator login appends the
			// spectator's full name, and other login characters leave the text unchanged.
			if (TV_StaticSettings.IsPlayingOffline == false) {
				switch (TV_StaticSettings.LoginCharacter) {
					case EnumTV_LoginCharacter.Doctor:
						mGO_Text.GetComponent<TextMesh>().text = TV_StaticSettings.UserData.Name + " " + TV_StaticSettings.UserData.LastName;
						break;
					
					case EnumTV_LoginCharacter.Spectator:
						mGO_Text.GetComponent<TextMesh>().text = TV_StaticSettings.UserData.Name + " " + TV_StaticSettings.UserData.LastName + ", Visitador: " + TV_StaticSettings.Spectator_FullName;
						break;
				}
			}
			else {
				mGO_Text.GetComponent<TextMesh>().text = "¡Jugando desconectado!";
			}
			
			// ComputeResponsiveScreenPoints fills in the visible world corners of the main camera.
			// The HUD is fitted first because ComputeResponsiveSpectrum measures the HUD after
			// that scaling.
			Vector3 leftBottom = Vector3.zero;
			Vector3 rightTop = Vector3.zero;
			NUnityUtils.ComputeResponsiveScreenPoints(Camera.main, out leftBottom, out rightTop);
			
			ComputeResponsiveHud(leftBottom, rightTop);
			ComputeResponsiveSpectrum(leftBottom, rightTop);
			
			// Spectrum, logout, profile and popup taps all arrive through this one release
			// listener. The handlers that leave the scene remove it, so a second tap cannot start
			// another transition.
			AddEventListener(EnumNSceneFunctionalities.OnTouchCollider_Release, OnTouchHandler);
			
			NPersistence_Manager.Instance.ForceSaveToDatabase();
			
			// Runs last and sets canTouch to true, so no tap is handled before the popups and data
			// requests are set up.
			Initialize_Partial();
		}
		
		/// <summary>
		/// Scales the HUD so its width matches the visible width, twice |leftBottom.x|, then places
		/// its top edge on rightTop.y with x at 0. For a visible half-width of 8 and a sprite 4
		/// units wide in world bounds, the scale is 16 / 4 = 4. The ratio uses the bounds at the
		/// current scale, so the width fits when the HUD starts at scale 1.
		/// </summary>
		void ComputeResponsiveHud(Vector3 leftBottom, Vector3 rightTop) {
			SpriteRenderer sr = mGO_Hud.GetComponent<SpriteRenderer>();
			float newScale = NMath.Abs(leftBottom.x * 2.0f) / sr.bounds.size.x;
			mGO_Hud.transform.localScale = new Vector3(newScale, newScale, 1.0f);
			mGO_Hud.transform.localPosition = new Vector3(0.0f, (rightTop.y - sr.bounds.extents.y), mGO_Hud.transform.localPosition.z);
		}
		
		/// <summary>
		/// Lowers the spectrum group by half the HUD height and widens the vertical range by that
		/// half at both ends. It then lays the panels out in two columns of four. The Vector3
		/// arguments are copies, so the widening reaches only this method and
		/// ComputeResponsiveSpectrum_Partial.
		/// </summary>
		void ComputeResponsiveSpectrum(Vector3 leftBottom, Vector3 rightTop) {
			SpriteRenderer sr = mGO_Hud.GetComponent<SpriteRenderer>();
			Vector3 sr_scaled_size = sr.bounds.size;
			rightTop.y += sr_scaled_size.y / 2;
			leftBottom.y -= sr_scaled_size.y / 2;
			
			Vector3 pos_solar_spectrums = mGOP_Spectrums.transform.localPosition;
			pos_solar_spectrums.y -= sr_scaled_size.y / 2;
			mGOP_Spectrums.transform.localPosition = pos_solar_spectrums;
			
			#region Ajuste por el responsive
			GameObject go_sensibio = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_sensibio");
			GameObject go_atoderm = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_atoderm");
			GameObject go_photoderm = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_photoderm");
			GameObject go_cicabio = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_cicabio");
			GameObject go_sebium = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_sebium");
			GameObject go_node = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_node");
			GameObject go_whiteobjective = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_whiteObjective");
			GameObject go_hydrabio = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_hydrabio");
			
			// Taking NMath.Lerp(a, b, t) as a + (b - a) * t: columns sit 43% of the way from the
			// center to each side edge, and rows sit 20%, 40%, 60% and 80% from top to bottom.
			// With x edges at -8 and 8 and y running from 6 to -6, sensibio lands at (-3.44, 3.6)
			// and hydrabio at (3.44, -3.6).
			float ratiof = 0.43f;
			
			Vector3 newPos = go_sensibio.transform.localPosition;
			newPos.x = NMath.Lerp(0.0f, leftBottom.x, ratiof);
			newPos.y = NMath.Lerp(rightTop.y, leftBottom.y, 0.2f);
			go_sensibio.transform.localPosition = newPos;
			
			newPos = go_atoderm.transform.localPosition;
			newPos.x = NMath.Lerp(0.0f, rightTop.x, ratiof);
			newPos.y = NMath.Lerp(rightTop.y, leftBottom.y, 0.2f);
			go_atoderm.transform.localPosition = newPos;
			
			newPos = go_photoderm.transform.localPosition;
			newPos.x = NMath.Lerp(0.0f, leftBottom.x, ratiof);
			newPos.y = NMath.Lerp(rightTop.y, leftBottom.y, 0.4f);
			go_photoderm.transform.localPosition = newPos;
			
			newPos = go_cicabio.transform.localPosition;
			newPos.x = NMath.Lerp(0.0f, rightTop.x, ratiof);
			newPos.y = NMath.Lerp(rightTop.y, leftBottom.y, 0.4f);
			go_cicabio.transform.localPosition = newPos;
			
			newPos = go_sebium.transform.localPosition;
			newPos.x = NMath.Lerp(0.0f, leftBottom.x, ratiof);
			newPos.y = NMath.Lerp(rightTop.y, leftBottom.y, 0.6f);
			go_sebium.transform.localPosition = newPos;
			
			newPos = go_node.transform.localPosition;
			newPos.x = NMath.Lerp(0.0f, rightTop.x, ratiof);
			newPos.y = NMath.Lerp(rightTop.y, leftBottom.y, 0.6f);
			go_node.transform.localPosition = newPos;
			
			newPos = go_whiteobjective.transform.localPosition;
			newPos.x = NMath.Lerp(0.0f, leftBottom.x, ratiof);
			newPos.y = NMath.Lerp(rightTop.y, leftBottom.y, 0.8f);
			go_whiteobjective.transform.localPosition = newPos;
			
			newPos = go_hydrabio.transform.localPosition;
			newPos.x = NMath.Lerp(0.0f, rightTop.x, ratiof);
			newPos.y = NMath.Lerp(rightTop.y, leftBottom.y, 0.8f);
			go_hydrabio.transform.localPosition = newPos;
			#endregion
			
            // Online play replaces this two-column layout with the rescaled three-row layout,
            // using the widened range.
            if (TV_StaticSettings.IsPlayingOffline == false) {
				ComputeResponsiveSpectrum_Partial(leftBottom, rightTop);
			}
		}
		
		/// <summary>
		/// args.Parameter is the released object, matched by name. OnTouchPartial runs before the
		/// popup check, so profile, notification and ranking taps, including closing an open popup,
		/// still work while a popup is open. Spectrum and logout taps count only when no popup is
		/// open.
		/// </summary>
		private void OnTouchHandler(EnumNSceneFunctionalities sFunc, dtNSceneArguments args) {
			if (mScrollableStatus == NEnum_ScrollablePopUpStatus.Scrolling || canTouch == false)
				return;
			
			OnTouchPartial(args.Parameter.name);
			if (mCurrentPopUp == NEnum_PopUps.Notifications || canTouch == false || mCurrentPopUp == NEnum_PopUps.ScorePoints){
				return;
			}
			
			// bModality marks a spectrum tap. The shared tail below then stores the parameters and
			// stops further taps until the scene changes.
			bool bModality = false;
			NDynamicObject pm = new NDynamicObject();
			switch(args.Parameter.name) {
				#region spectrums
				case "spMM_content_sensibio":
					bModality = true;
					pm.Write<EnumTV_Spectrum>("spectrum", EnumTV_Spectrum.Sensibio);
					mAC_Sensibio.GotoState("anim_metamap_show");
					break;
				
				case "spMM_content_atoderm": {
						bModality = true;
						pm.Write<EnumTV_Spectrum>("spectrum", EnumTV_Spectrum.AtoDerm);
						mAC_Atoderm.GotoState("anim_metamap_show");
					}
					break;
				
				case "spMM_content_photoderm": {
						bModality = true;
						pm.Write<EnumTV_Spectrum>("spectrum", EnumTV_Spectrum.PhotoDerm);
						mAC_Photoderm.GotoState("anim_metamap_show");
					}
					break;
				
				case "spMM_content_cicabio": {
						bModality = true;
						pm.Write<EnumTV_Spectrum>("spectrum", EnumTV_Spectrum.Cicabio);
						mAC_Cicabio.GotoState("anim_metamap_show");
					}
					break;
				
				case "spMM_content_sebium": {
						bModality = true;
						pm.Write<EnumTV_Spectrum>("spectrum", EnumTV_Spectrum.Sebium);
						mAC_Sebium.GotoState("anim_metamap_show");
					}
					break;
				
				case "spMM_content_node": {
						bModality = true;
						pm.Write<EnumTV_Spectrum>("spectrum", EnumTV_Spectrum.Node);
						mAC_Node.GotoState("anim_metamap_show");
					}
					break;
				
				case "spMM_content_whiteObjective": {
						bModality = true;
						pm.Write<EnumTV_Spectrum>("spectrum", EnumTV_Spectrum.WhiteObjective);
						mAC_WhiteObjective.GotoState("anim_metamap_show");
					}
					break;
				
				case "spMM_content_hydrabio": {
						bModality = true;
						pm.Write<EnumTV_Spectrum>("spectrum", EnumTV_Spectrum.Hydrabio);
						mAC_Hydrabio.GotoState("anim_metamap_show");
					}
					break;
				#endregion
				
				// Logout plays the disappear transition, and its end, in the mAC_Metamap listener,
				// changes to the login scene. The listener is removed here so no other tap can
				// interrupt.
				case "spMM_hud_logout": {
						
							mSoundManager.PlaySound("sounds/back");
							mSoundManager.PlaySound("sounds/ventana_out", false, 0.5f, true);
							mAC_Metamap.GotoState("AC_Metamap_Transition_disappear");
							RemoveEventListener(EnumNSceneFunctionalities.OnTouchCollider_Release, OnTouchHandler);
					}
					break;
			}
			
			// The panel's show-end listener reads mPM_NextLevel, so it has to be set before that
			// animation ends.
			if (bModality == true) {
				mSoundManager.PlaySound("sounds/objeto_expande");
				mPM_NextLevel = pm;
				RemoveEventListener(EnumNSceneFunctionalities.OnTouchCollider_Release, OnTouchHandler);
			}
			
		}
		
		public override void Update(float dt) {
			base.Update(dt);
			
			PopUpsUpdate_Partial();
		}
		
		internal override void DestroyScene() {
			base.DestroyScene();
		}
		
		/// <summary>
		/// Acts only for a signed-in doctor (IdDoctor above 0). Pausing removes the server session;
		/// resuming registers it again with a platform label and the spectator access code. Results
		/// are only logged.
		/// </summary>
		public override void OnApplicationPause(NApplicationPauseEvent pauseStatus) {
			
			if (TV_StaticSettings.UserData.IdDoctor > 0){
			switch (pauseStatus) {
				case NApplicationPauseEvent.InPause:
                    TV_Database.Instance.DB_RemoveSession(TV_StaticSettings.UserData.IdDoctor, result =>
					{
                        WrapperReference.Log("NScene_Login::OnApplicationPause::DB_RemoveSessionGame> The result is: " + result);
					});
					break;
				
				case NApplicationPauseEvent.Playing: string userType = string.Empty;

					// Platforms not listed here leave userType as an empty string.
					switch (Application.platform) {
						case RuntimePlatform.Android: {
								userType = "android";
							}
							break;
						case RuntimePlatform.IPhonePlayer: {
								userType = "ios";
							}
							break;
						case RuntimePlatform.OSXWebPlayer: {
								userType = "osx_webplayer";
							}
							break;
						case RuntimePlatform.WebGLPlayer: {
								userType = "webgl_player";
							}
							break;
						case RuntimePlatform.WindowsPlayer: {
								userType = "windows_player";
							}
							break;
						case RuntimePlatform.WindowsWebPlayer: {
								userType = "windows_web_player";
							}
							break;
					}

					// An empty access code is sent as null.
					string accessCode = TV_StaticSettings.AccessCodeSpectator_SignedIn == string.Empty ? null :  TV_StaticSettings.AccessCodeSpectator_SignedIn; 
					TV_Database.Instance.DB_ActiveSessionLogin(TV_StaticSettings.UserData.IdDoctor, accessCode, userType, result =>
					{
						WrapperReference.Log("NScene_Login::OnApplicationPause::DB_ActiveSessionLogin> The result is: " + result);
					});
					break;
				}
			}	
		}
		
		#region New Level/Victory Methods
		
		/// <summary>
		/// Sums Score over every level in the spectrum's stored data; data that is not Instanced
		/// gives 0. Levels scoring 120, 80 and 0 give 200. It is static and reads only TV_Database,
		/// so it needs no scene instance.
		/// </summary>
		public static int GetTotalScoreFromSpectrum(EnumTV_Spectrum spectrum) {
			int totalScore = 0;
			dtTV_DBSpectrum spectrum_game_data = TV_Database.Instance.GameData.GetSpectrumGameData(spectrum);
			if (spectrum_game_data.Instanced == true) {
				for (int i = 0; i < spectrum_game_data.Levels.Count; i++) {
					totalScore += spectrum_game_data.Levels[i].Score;
				}
			}
			return totalScore;
		}
		
		/// <summary>
		/// Same sum for a record the caller already holds, without looking it up by spectrum.
		/// </summary>
		public static int GetTotalScoreFromSpectrum(ref dtTV_DBSpectrum spectrum_game_data) {
			int totalScore = 0;
			if (spectrum_game_data.Instanced == true) {
				for (int i = 0; i < spectrum_game_data.Levels.Count; i++) {
					totalScore += spectrum_game_data.Levels[i].Score;
				}
			}
			return totalScore;
		}
		
		#endregion
		
		/// <summary>
		/// Finds the notification objects, hides the row template, camera and badge, and starts
		/// with empty lists. It then asks the database for the doctor's notifications, with
		/// AddNotificationsFromDatabase as the callback. It needs mGOP_Metamap, so it runs from
		/// Initialize_Partial.
		/// </summary>
		private void NotificationPartial_Init() {
			#region FINDERS
			mNotificationPopUp = NUnityUtils.GetChildFromParent(mGOP_Metamap, "NotificationPopUp");
			mNotificationRowFormat = NUnityUtils.GetChildFromParent(mGOP_Metamap, "NotificationRowFormat");
			mNotificationContent = NUnityUtils.GetChildFromParent(mNotificationPopUp, "Content");
			NewNotificationCount = GameObject.Find("NewNotificationsCount");
			mNotificationCamera = GameObject.Find("NotificationCamera");
			
			NewNotificationCounter = GameObject.Find("NotificationCounter");
			NewNotificationCounterBg = NUnityUtils.GetChildFromParent(GameObject.Find("NewNotificationsCount"), "Background");
			
			#endregion
			
			#region VARIABLES INITIALIZATION
			Notifications = new List<GameObject>();
			NotificationsRowsLocalPositions = new List<Vector3>();
			mNotificationRowFormat.SetActive(false);
			mNotificationCamera.SetActive(false);
			NotificationsIdList = new List<int>();
			
			NewNotificationCounter.SetActive(false);
			NewNotificationCounterBg.SetActive(false);
			
			// Starting at 5.0, against the strict > 5.0 test in NotificationsUpdate_Partial, makes
			// the first poll fire on the first frame that adds any time while no popup is open.
			checkForNewNotificationTimer = 5.0f;
			
			notificationContentLimitY = 0.0f;
			
			#endregion
			
			#region Truco para evitar errores en la inicialización
			// The popup is left active here. It is deactivated only when its hide animation ends.
			mNotificationPopUp.SetActive(true);
			NotificationsRowsLocalPositions.Clear();
			Notifications.Clear();
			NotificationsIdList.Clear();
			#endregion
			
			// Badge controller; CheckForNewNotifications replays its pop state.
			mAC_Notification = NewNotificationCount.GetComponent<NAnimationController>();
			notSeenNotifications = 0;
			
			//call to get the notifications
			TV_Database.Instance.DB_GetNotificationsByDoctor(TV_StaticSettings.UserData.IdDoctor, 100, AddNotificationsFromDatabase);
			
		}
		
		/// <summary>
		/// Two separate jobs each frame. While the notification popup is open and long enough, it
		/// is drag-scrolled and clamped. While no popup is open, the timer counts up and polls the
		/// unseen count every five seconds, resetting on each request.
		/// </summary>
		private void NotificationsUpdate_Partial() {
			if(canScroll && mCurrentPopUp == NEnum_PopUps.Notifications) {
				scrollMovement(mNotificationContent);
				notificationContentLimits(notificationContentLimitY);
			}
			if(mCurrentPopUp == NEnum_PopUps.None) {
				checkForNewNotificationTimer += Time.deltaTime;
				if(checkForNewNotificationTimer > 5.0f) {
					TV_Database.Instance.DB_GetNotSeenNotificationsNumber(TV_StaticSettings.UserData.IdDoctor, CheckForNewNotifications);
					checkForNewNotificationTimer = 0.0f;
				}
			}
		}
		
		/// <summary>
		/// Rebuilds the whole list from a reply; a failed reply (arg1 false) keeps the current
		/// rows. Old rows are destroyed, and new ones are added in reply order with their ids kept
		/// alongside. The rows are then placed and the scroll bound worked out.
		/// </summary>
		private void AddNotificationsFromDatabase(bool arg1, dtTV_DBNotification[] arg2) {
			if(arg1 == false)
				return;
			
			NotificationsRowsLocalPositions.Clear();
			Notifications.Clear();
			NotificationsIdList.Clear();
			// Unity defers Object.Destroy, so the child count does not shrink while this loop
			// walks the children by index.
			for (int i = 0; i < mNotificationContent.transform.childCount; i++) {
				GameObject.Destroy(mNotificationContent.transform.GetChild(i).gameObject);
			}
			for (int i = 0, iLen = arg2.Length; i < iLen; i++) {
				dtTV_DBNotification current = arg2[i];
				AddNotification(current.Type, current.Description);
				NotificationsIdList.Add(current.IdNotification);
			}
			canRequest = true;
			ComputeNotificationsLocalPositions();
			
			float lastPositionY = 0.0f;
			#region LIMIT VALUE
			if(NotificationsRowsLocalPositions.Count == 0) {
				
				notificationContentLimitY = lastPositionY;
				canScroll = false;
			}
			else {
				float firstNotificationPos = NotificationsRowsLocalPositions[0].y;
				float lastNotificationPos = NotificationsRowsLocalPositions[NotificationsRowsLocalPositions.Count - 1].y;
				
				// The bound is the distance from the first row to the last, raised to at least 4,
				// plus 10%. Rows at y 3, 0 and -3 give 6 × 1.1 = 6.6, and a single row gives 4 ×
				// 1.1 = 4.4.
				lastPositionY = Math.Abs(lastNotificationPos - firstNotificationPos);
				if(lastPositionY < 4.0f) {
					lastPositionY = 4.0f;
				}
				lastPositionY *= 1.1f;
				notificationContentLimitY = lastPositionY;
				
				// lastPositionY is reused as a row count. Fewer than five rows fit without
				// scrolling.
				lastPositionY = 0.0f;
				foreach (GameObject notification in Notifications) {
					lastPositionY++;
				}
				if(lastPositionY < 5.0f) {
					canScroll = false;
				}
				else {
					canScroll = true;
				}
			}
			#endregion
		}
		
		/// <summary>
		/// Clamps the content y between 0, where the first row is in place, and LimitY, where the
		/// list is scrolled to its end.
		/// </summary>
		private void notificationContentLimits(float LimitY) {
			if(mNotificationContent.transform.localPosition.y < 0.0f) {
				mNotificationContent.transform.localPosition = new Vector3(mNotificationContent.transform.localPosition.x, 0.0f, mNotificationContent.transform.localPosition.z);
			}
			if(mNotificationContent.transform.localPosition.y > LimitY) {
				mNotificationContent.transform.localPosition = new Vector3(mNotificationContent.transform.localPosition.x, LimitY, mNotificationContent.transform.localPosition.z);
				if(canRequest) {
					canRequest = false;
				}
			}
		}
		/// <summary>
		/// Adds the notification.
		/// This method will add a notification to the notifications array, to be shown in the notifications pop up
		/// </summary>
		/// <param name="NotificationType">Notification type.</param>
		/// <param name="message">Message.</param>
		public void AddNotification(NEnum_NotificationType NotificationType, string message) {
			// The template is made active before Instantiate so the clone starts active, and
			// inactive again afterwards. Event, Text and Notice wrap the message with
			// NUnityUtils.WrapTextfield at width 5.0. Gift and Email go through
			// SetNotificationCustomText, and Video and Tip show the raw text. A type outside these
			// cases leaves the icon sprite null.
			mNotificationRowFormat.SetActive(true);
			GameObject newNotificationRow = GameObject.Instantiate(mNotificationRowFormat) as GameObject;
			newNotificationRow.name = "NewRow";
			Sprite newMessageIcon = null;
			float boundsSizeY = 0.0f;
			
			switch(NotificationType) {
				case NEnum_NotificationType.Event:
					message = NUnityUtils.WrapTextfield(NUnityUtils.GetChildFromParent(newNotificationRow, "Message").GetComponent<TextMesh>(), message, 5.0f);
					
					NUnityUtils.GetChildFromParent(newNotificationRow, "Message").GetComponent<TextMesh>().text = message;
					newMessageIcon = Resources.Load<Sprite>("rentevel/Phase3/eventos");
					break;
				case NEnum_NotificationType.Text:
					message = NUnityUtils.WrapTextfield(NUnityUtils.GetChildFromParent(newNotificationRow, "Message").GetComponent<TextMesh>(), message, 5.0f);
					
					NUnityUtils.GetChildFromParent(newNotificationRow, "Message").GetComponent<TextMesh>().text = message;
					newMessageIcon = Resources.Load<Sprite>("rentevel/Phase3/texto");
					break;
				case NEnum_NotificationType.Notice:
					message = NUnityUtils.WrapTextfield(NUnityUtils.GetChildFromParent(newNotificationRow, "Message").GetComponent<TextMesh>(), message, 5.0f);
					
					NUnityUtils.GetChildFromParent(newNotificationRow, "Message").GetComponent<TextMesh>().text = message;
					newMessageIcon = Resources.Load<Sprite>("rentevel/Phase3/aviso");
					break;
				case NEnum_NotificationType.Gift:
					SetNotificationCustomText(ref newNotificationRow, message);
					newMessageIcon = Resources.Load<Sprite>("rentevel/Phase3/regalos");
					NUnityUtils.GetChildFromParent(newNotificationRow, "Icon").transform.localScale = new Vector3(0.26f, 0.28f, 1.0f);
					break;
				case NEnum_NotificationType.Email:
					SetNotificationCustomText(ref newNotificationRow, message);
					newMessageIcon = Resources.Load<Sprite>("rentevel/Phase3/mensaje");
					NUnityUtils.GetChildFromParent(newNotificationRow, "Icon").transform.localScale = new Vector3(0.26f, 0.28f, 1.0f);
					break;
				case NEnum_NotificationType.Video:
					newMessageIcon = Resources.Load<Sprite>("rentevel/Phase3/videos");
					NUnityUtils.GetChildFromParent(newNotificationRow, "Icon").transform.localScale = new Vector3(0.26f, 0.26f, 1.0f);
					NUnityUtils.GetChildFromParent(newNotificationRow, "Message").GetComponent<TextMesh>().text = message;
					break;
				case NEnum_NotificationType.Tip:
					newMessageIcon = Resources.Load<Sprite>("rentevel/Phase3/consejos");
					NUnityUtils.GetChildFromParent(newNotificationRow, "Icon").transform.localScale = new Vector3(0.26f, 0.28f, 1.0f);
					NUnityUtils.GetChildFromParent(newNotificationRow, "Message").GetComponent<TextMesh>().text = message;
					break;
			}
			NUnityUtils.GetChildFromParent(newNotificationRow, "Icon").GetComponent<SpriteRenderer>().sprite = newMessageIcon;
			mNotificationRowFormat.SetActive(false);
			newNotificationRow.transform.parent = mNotificationContent.transform;
			// Height of the rendered message, at least 1.5. Each new row sits 4 × height − 3 below
			// the previous one, so at the 1.5 minimum the rows fall at 3, 0 and -3.
			boundsSizeY = NUnityUtils.GetChildFromParent(newNotificationRow, "Message").GetComponent<MeshRenderer>().bounds.size.y;
			if(boundsSizeY < 1.5f) {
				boundsSizeY = 1.5f;
			}
			if(NotificationsRowsLocalPositions.Count == 0) {
				NotificationsRowsLocalPositions.Add(new Vector3(0, 3.0f, -1.0f));
			}
			else {
				float lastPos = NotificationsRowsLocalPositions[NotificationsRowsLocalPositions.Count - 1].y;
				lastPos -= (boundsSizeY * 4);
				NotificationsRowsLocalPositions.Add(new Vector3(0, 3.0f + lastPos, -1.0f));
			}
			Notifications.Add(newNotificationRow);
		}
		
		/// <summary>
		/// The message is expected to contain two markers. The author is the text between them, and
		/// the date-time is everything after the second, parsed with the invariant culture and
		/// converted to local time. The shown text is the message's first 40 characters, the author
		/// in bold, and a line with day/month/year and hour:minute. Missing markers, an unparsable
		/// date or a message under 40 characters can throw; the catch only logs, leaving the row's
		/// Message text as the template had it.
		/// </summary>
		private void SetNotificationCustomText(ref GameObject newNotificationRow, string message) {
			try {
				string sentDate = message;
				string seenDate;
				string author;
				
				int titleIndex = sentDate.IndexOf("T1TL3: ");
				int dateIndex = sentDate.IndexOf("D4T3T1M3: ");
				
				// The offsets 7 and 10 step past the two markers, whose lengths are 7 and 10
				// characters.
				author = sentDate.Substring(titleIndex + 7, dateIndex - (titleIndex + 7));
				seenDate = sentDate.Substring(dateIndex + 10);
				
				System.DateTime DtsentDate = DateTime.Parse(seenDate, System.Globalization.CultureInfo.InvariantCulture).ToLocalTime();
				message = sentDate.Substring(0, 40);
				message = message + "\n <b>\"" + author + "\" </b>";
				message = message + "\n Enviado el " + DtsentDate.Day + "/" + DtsentDate.Month + "/" + DtsentDate.Year;
				message = message + " a las " + DtsentDate.Hour + ":" + DtsentDate.Minute + " hrs";
				NUnityUtils.GetChildFromParent(newNotificationRow, "Message").GetComponent<TextMesh>().text = message;
			}
			catch (Exception e) {
				Debug.Log(e.Message);
			}
		}
		
		/// <summary>
		/// Opening sets canTouch to false until the open animation ends. It shows the dimmer and
		/// loader, moves the content back to the top and re-places the rows. The row template stays
		/// active during the animation and is hidden at its end. Tapping the popup background
		/// starts the hide animation, and its end sets mCurrentPopUp back to None.
		/// </summary>
		private void TouchReleaseNotifications_Partial(string goName) {
			switch(goName) {
				case "spMM_hud_notifications":
					canTouch = false;
					mNotificationPopUp.SetActive(true);
					mActivePopUpBg.SetActive(true);
					mActivePopUpLoaderAnim.SetActive(true);
					mNotificationRowFormat.SetActive(true);
					mNotificationContent.transform.localPosition = Vector3.zero;
					ComputeNotificationsLocalPositions();
					mCurrentPopUp = NEnum_PopUps.Notifications;
					mAC_Metamap.GotoState("AC_GotoNotificationPopUp");
					break;
				
				case "NotificationPopUpBg":
					canTouch = false;
					mActivePopUpBg.SetActive(false);
					mNotificationCamera.SetActive(false);
					mAC_Metamap.GotoState("AC_HideNotificacionPopUp");
					break;
				
			}
		}
		
		/// <summary>
		/// Moves each row to its stored position. It runs after every rebuild and each time the
		/// popup opens, which undoes any earlier scrolling.
		/// </summary>
		private void ComputeNotificationsLocalPositions() {
			for(int i = 0; i < NotificationsRowsLocalPositions.Count; i++) {
				Notifications[i].transform.localPosition = NotificationsRowsLocalPositions[i];
			}
		}
		
		/// <summary>
		/// Marks every loaded notification as seen on the server, one request per id. It runs when
		/// the open animation ends.
		/// </summary>
		private void SetSeeenNotifications() {
			//this method is to change the status of the notifications to seen
			for(int i = 0; i < NotificationsIdList.Count; i++) {
				TV_Database.Instance.DB_SetSeenNotification(NotificationsIdList[i]);
			}
		}
		
		private void CheckForNewNotifications(bool arg1, dtTV_DBNotSeenNotif[] arg2) {
			// Only the first record of the reply is read. A count of 0 leaves the badge and the
			// list unchanged, and forgets the stored count, so the next new ones show.
			if (arg1 && arg2[0].UnwatchedNotifications == 0)
				notSeenNotifications = 0;
			if (arg1 && arg2[0].UnwatchedNotifications != 0) {//has unwatched notifications
				if(notSeenNotifications == arg2[0].UnwatchedNotifications) {//if has the same unwatched notifications just animate the numerito
					mAC_Notification.GotoState("AC_NewNotificationPop");
					return;
				}
				
				notSeenNotifications = arg2[0].UnwatchedNotifications;
					
				// A changed count shows the badge with the new number, pops it, and reloads the
				// full list, which rebuilds every row.
				NewNotificationCount.SetActive(true);
				NewNotificationCounter.SetActive(true);
				NewNotificationCounterBg.SetActive(true);
				NewNotificationCounter.GetComponent<TextMesh>().text = arg2[0].UnwatchedNotifications.ToString();
				mAC_Notification.GotoState("AC_NewNotificationPop");
                TV_Database.Instance.DB_GetNotificationsByDoctor(TV_StaticSettings.UserData.IdDoctor, 100, AddNotificationsFromDatabase);
			}
		}
		#region AnimationsHandler because the manage of the animations
		/// <summary>
		/// At the end of closing, the map returns to rest, the popup and template are hidden, and
		/// touches and polling resume through None. At the end of opening, the badge is hidden, the
		/// popup camera is shown, the notifications are marked seen and the loader is hidden;
		/// mCurrentPopUp was already set to Notifications when the popup opened.
		/// </summary>
		private void onAnimEndNotifications_Partial(string animation) {
			switch(animation) {
				case "AC_HideNotificacionPopUp":
					mAC_Metamap.GotoState("AC_Metamap_Transition_stand");
					mNotificationPopUp.SetActive(false);
					mNotificationRowFormat.SetActive(false);
					canTouch = true;
					mCurrentPopUp = NEnum_PopUps.None;
					break;
				
				case "AC_GotoNotificationPopUp":
					NewNotificationCount.SetActive(false);
					mNotificationCamera.SetActive(true);
					mNotificationRowFormat.SetActive(false);
					canTouch = true;
					SetSeeenNotifications();
					mActivePopUpLoaderAnim.SetActive(false);
					break;
			}
		}
		
		/// <summary>
		/// Finds the ranking objects and hides the labels, content, back button and camera until
		/// the open animation ends. It lays out the columns on the row template before any row is
		/// cloned from it; the highscore request in Initialize_Partial comes after this call.
		/// </summary>
		private void RankingPopUpInit_Partial() {
			mRanking = NUnityUtils.GetChildFromParent(mGOP_Metamap, "Ranking");
			mRankingPopUp = NUnityUtils.GetChildFromParent(mRanking, "RankingPopUp");
			mRankingRowFormat = NUnityUtils.GetChildFromNestedParents(mRanking, "RankingRowFormat");
			mLabels = NUnityUtils.GetChildFromParent(mRankingPopUp, "Labels");
			mRankingPopUpContent = NUnityUtils.GetChildFromParent(mRankingPopUp, "Content");
			mBackButton = NUnityUtils.GetChildFromParent(mRankingPopUp, "BackButton");
			mRankingPopUpBg = NUnityUtils.GetChildFromParent(mRankingPopUp, "RankingPopUpBg");
			Yo = NUnityUtils.GetChildFromParent(mRankingPopUp, "Yo");
			
			
			mLabels.SetActive(false);
			mRankingPopUpContent.SetActive(false);
			mBackButton.SetActive(false);
			
			mRankingCamera = GameObject.Find("RankingCamera");
			mRankingCamera.SetActive(false);
			
			ComputeResponsiveRankingPopUp();
			rankingContentLimitY = 0.0f;
			
			Rankings = new List<GameObject>();
			RankingsLocalPositions = new List<Vector3>();
			
		}
		
		/// <summary>
		/// Puts the column headers and the template row's cells at fixed fractions of the visible
		/// edges. With edges at x -8 and 8, rank sits at -6, name at -1.2 and score at 4.96. The
		/// background's x scale is 0.183 of the right edge, 1.464 for an edge at 8, while its y
		/// scale stays 0.52.
		/// </summary>
		private void ComputeResponsiveRankingPopUp() {
			#region Valores por posición para los titulos de la página
			Vector3 leftBottom = Vector3.zero;
			Vector3 rightTop = Vector3.zero;
			NUnityUtils.ComputeResponsiveScreenPoints(Camera.main, out leftBottom, out rightTop);
			float rightTopX = rightTop.x;
			float rightTopY = rightTop.y;
			float leftBottomX = leftBottom.x;
			float leftBottomY = leftBottom.y;
			
			NUnityUtils.GetChildFromParent(mLabels, "Puesto").transform.localPosition = new Vector3(leftBottomX * 0.75f, 3.0f, 0.0f);
			NUnityUtils.GetChildFromParent(mLabels, "Nombre").transform.localPosition = new Vector3(leftBottomX * 0.15f, 3.0f, 0.0f);
			NUnityUtils.GetChildFromParent(mLabels, "Score").transform.localPosition = new Vector3(rightTopX * 0.62f, 3.0f , 0.0f);
			#endregion
			
			#region Valores por posición para el cuerpo de la tabla de posiciones
			NUnityUtils.GetChildFromParent(mRankingRowFormat, "Rank").transform.localPosition = new Vector3(leftBottomX * 0.75f, 0.0f, 0.0f);
			NUnityUtils.GetChildFromParent(mRankingRowFormat, "Name").transform.localPosition = new Vector3(leftBottomX * 0.15f, 0.0f, 0.0f);
			NUnityUtils.GetChildFromParent(mRankingRowFormat, "Score").transform.localPosition = new Vector3(rightTopX * 0.62f, 0.0f, 0.0f);
			#endregion
			
			#region Ajustes de tamaño para el responsive
			mRankingPopUpBg.transform.localScale = new Vector3(rightTopX * 0.183f, 0.52f, 1.0f);
			#endregion
			
		}
		
		/// <summary>
		/// Puesto opens the ranking unless touches are blocked or it is already open. mCurrentPopUp
		/// is set at once, so spectrum taps stay blocked through the open animation. BackButton
		/// starts the close, and mCurrentPopUp stays ScorePoints until the close animation ends.
		/// </summary>
		private void OnTouch_RankingPartial(string goName) {
			switch(goName) {
				case "Puesto":
					if(canTouch == false || mCurrentPopUp == NEnum_PopUps.ScorePoints){
						return;
					}
					
					mActivePopUpBg.SetActive(true);
					mActivePopUpLoaderAnim.SetActive(true);
					mAC_Metamap.GotoState("AC_Metamap_GotoRankingPopUp");
					mCurrentPopUp = NEnum_PopUps.ScorePoints;
					break;
				
				case "BackButton":
					mActivePopUpBg.SetActive(false);
					mActivePopUpLoaderAnim.SetActive(false);
					mAC_Metamap.GotoState("AC_Metamap_HideRankingPopUp");
					mRankingCamera.SetActive(false);
					mRankingPopUpContent.SetActive(false);
					break;
			}
		}
		
		/// <summary>
		/// Same pairing as for notifications: row i goes to stored position i.
		/// </summary>
		private void ComputeRankingsLocalPositions() {
			for (int i = 0; i < RankingsLocalPositions.Count; i++) {
				Rankings[i].transform.localPosition = RankingsLocalPositions[i];
			}
		}
		
		/// <summary>
		/// Clones the template, which OnGetHighscore keeps active during these calls, and fills in
		/// name, rank and formatted score. Each stored position is 0.4 below the previous: the
		/// first row at y 2.25, the second at 1.85, the sixteenth at -3.75. Each row past the
		/// fifteenth raises the scroll bound by 0.4, so 20 rows allow 2.0.
		/// </summary>
		private void AddRanking(int rank, string doctorName, int score) {
			GameObject newRankingRow = (GameObject)GameObject.Instantiate(mRankingRowFormat);
			newRankingRow.name = doctorName;
			NUnityUtils.GetChildFromParent(newRankingRow, "Name").GetComponent<TextMesh>().text = doctorName;
			NUnityUtils.GetChildFromParent(newRankingRow, "Rank").GetComponent<TextMesh>().text = rank.ToString();
			NUnityUtils.GetChildFromParent(newRankingRow, "Score").GetComponent<TextMesh>().text = FormatScore(score);
			newRankingRow.transform.parent = mRankingPopUpContent.transform;
			Rankings.Add(newRankingRow);
			RankingsLocalPositions.Add(new Vector3(10, RankingsLocalPositions.Count * -(0.4f) + 2.25f, -2));
			
			if(RankingsLocalPositions.Count > 15) {
				rankingContentLimitY += 0.4f;
				canScrollRanking = true;
			}
		}
		
		/// <summary>
		/// Groups digits in threes from the right, separated by spaces, and appends pts. only when
		/// grouping happened. iteratedIndex ends as the number of groups minus one, which is 2 for
		/// 1234567. Reversed, that is 7654321; spaces go in at 3 and then at 7, giving 765 432 1,
		/// and reversing back gives 1 234 567 pts. Scores of three digits or fewer, such as 950,
		/// come back unchanged and without the suffix.
		/// </summary>
		private string FormatScore(int score) {
			string tempScore = score.ToString(); //I convert to a string, later to be returned
			int iteratedIndex = -1; //Iterated index
			int startIndex = 3; //Each n-th iteration
			for(int i = 0; i < tempScore.Length; i += 3) {//counting how many separators are needed
				iteratedIndex++;
			}
			
			if(iteratedIndex > 0) {
				tempScore = ReverseString(tempScore);
			}
			for(int i = 0; i < iteratedIndex; i++) {//inserting separators
				tempScore = tempScore.Insert(startIndex, " ");
				startIndex += 4;
			}
			if(iteratedIndex > 0) {
				tempScore = ReverseString(tempScore) + " pts.";
			}
			return tempScore;
		}
		
		
		/// <summary>
		/// Builds the reversed string one character at a time, starting from the end.
		/// </summary>
		private string ReverseString(string text) {
			char[] tempCharArray = text.ToCharArray();
			string submission = string.Empty;
			for(int i = tempCharArray.Length - 1; i > -1; i--) {
				submission += tempCharArray[i];
			}
			return submission;
		}
		/// <summary>
		/// At the end of opening, the table, its camera and the back button appear and the loader
		/// hides. At the end of closing they are hidden and mCurrentPopUp is freed, so touches and
		/// polling resume.
		/// </summary>
		private void onAnimationsEnd_RankingPartial(string animation) {
			switch(animation) {
				case "AC_Metamap_GotoRankingPopUp":
					mLabels.SetActive(true);
					mRankingPopUpContent.SetActive(true);
					mActivePopUpLoaderAnim.SetActive(false);
					mBackButton.SetActive(true);
					mRankingCamera.SetActive(true);
					mCurrentPopUp = NEnum_PopUps.ScorePoints;
					break;
				
				case "AC_Metamap_HideRankingPopUp":
					mLabels.SetActive(false);
					mRankingPopUpContent.SetActive(false);
					mBackButton.SetActive(false);
					mCurrentPopUp = NEnum_PopUps.None;
					break;
			}
		}
		
		private void RankingUpdate_Partial() {
			// The ranking has its own flag and scrolls only while the ranking popup is the current
			// popup.
			if(canScrollRanking == false || mCurrentPopUp != NEnum_PopUps.ScorePoints) return;
			
			scrollMovement(mRankingPopUpContent);
			rankingContentLimits(rankingContentLimitY);
		}
		
		/// <summary>
		/// Clamps the ranking content y to the range 0 to LimitY. With 15 rows or fewer, LimitY is
		/// 0.
		/// </summary>
		private void rankingContentLimits(float LimitY) {
			if(mRankingPopUpContent.transform.localPosition.y < 0.0f) {
				mRankingPopUpContent.transform.localPosition = new Vector3(mRankingPopUpContent.transform.localPosition.x, 0.0f, mRankingPopUpContent.transform.localPosition.z);
			}
			if(mRankingPopUpContent.transform.localPosition.y > LimitY) {
				mRankingPopUpContent.transform.localPosition = new Vector3(mRankingPopUpContent.transform.localPosition.x, LimitY, mRankingPopUpContent.transform.localPosition.z);
			}
		}
		#endregion
		
		/// <summary>
		/// Sign-in name as held in TV_StaticSettings.
		/// </summary>
		public string DoctorUserName {
			get { return TV_StaticSettings.UserName_SignedIn; }
		}
		
		#region Profile Methods
		/// <summary>
		/// Sets up profile, notifications and ranking, after Initialize has found mGOP_Metamap and
		/// mGO_Hud. Popup and scroll state is reset here, and canTouch becomes true, so taps start
		/// working only now. Offline play hides the profile panel, the notifications button and the
		/// doctor info and sends no ranking request. Online, the highscore request for the user's
		/// category and country fills the table through OnGetHighscore.
		/// </summary>
		private void Initialize_Partial() {
			//profile
			mActivePopUpBg = NUnityUtils.GetChildFromParent(mGOP_Metamap, "ActivePopUpBg");
			mActivePopUpLoaderAnim = NUnityUtils.GetChildFromParent(mActivePopUpBg, "GO_AnimationLoader");
			mGOP_DoctorInfo = NUnityUtils.GetChildFromParent(mGOP_Metamap, "GOP_DoctorInfo");
			mPlace = NUnityUtils.GetChildFromParent(NUnityUtils.GetChildFromParent(mGOP_DoctorInfo, "Puesto"), "Number");
			mScore = NUnityUtils.GetChildFromParent(NUnityUtils.GetChildFromParent(mGOP_DoctorInfo, "Score"), "Number");
			mDoctorProfile = NUnityUtils.GetChildFromParent(mGO_Hud, "spMM_hud_userpanel");
			mNotifications = NUnityUtils.GetChildFromParent(mGO_Hud, "spMM_hud_notifications");
			
			
			mActivePopUpBg.SetActive(false);
			mActivePopUpLoaderAnim.SetActive(false);
			
			NotificationPartial_Init();
			
			RankingPopUpInit_Partial();
			
			mScrollableStatus = NEnum_ScrollablePopUpStatus.None;
			mCurrentPopUp = NEnum_PopUps.None;
			canRequest = true;
			canTouch = true;
			if(TV_StaticSettings.IsPlayingOffline) {
				mDoctorProfile.SetActive(false);
				mNotifications.SetActive(false);
				mGOP_DoctorInfo.SetActive(false);
			}
			else {
				TV_Database.Instance.DB_GetHighscore("doctores", "usuario", TV_StaticSettings.UserData.UserCategory, TV_StaticSettings.CurrentCountry.GetId(), OnGetHighscore);
			}
		}
		
		/// <summary>
		/// Rows with an empty UserName are skipped and take no place, so a reply of A, blank, B
		/// numbers A as 1 and B as 2. Sex "m" gets Dr., anything else Dra. The signed-in user is
		/// found by UserName; if absent, place and score show 0. A failed reply leaves the table
		/// empty.
		/// </summary>
		private void OnGetHighscore(bool arg1, dtTV_DBUserScore[] arg2) {
			if(arg1 == false)
				return;
			
			int myPlaceInTable = 0;
			int myScore = 0;
			
			mRankingRowFormat.SetActive(true);
			int place = 0;
			for (int i = 0; i < arg2.Length; i++) {
				if (string.IsNullOrEmpty(arg2[i].UserName))
					continue;
				place++;
				string sex;
				if(arg2[i].Sex == "m") {
					sex = "Dr. ";
				}
				else {
					sex = "Dra. ";
				}
				sex = sex + arg2[i].Name + " " + arg2[i].LastName;
				AddRanking(place, sex, arg2[i].Score);
				if (arg2[i].UserName == TV_StaticSettings.UserData.UserName) {
					myScore = arg2[i].Score;
					myPlaceInTable = place;
				}
			}
			mRankingRowFormat.SetActive(false);
			
			ComputeRankingsLocalPositions();
			
			mPlace.GetComponent<TextMesh>().text = myPlaceInTable.ToString();
			mScore.GetComponent<TextMesh>().text = myScore.ToString();
			string name;
			if(TV_StaticSettings.UserData.Sex == EnumTV_UserSex.Male) {
				name = "Dr. ";
			}
			else {
				name = "Dra. ";
			}
			name = name + TV_StaticSettings.UserData.Name + " " + TV_StaticSettings.UserData.LastName;
			// The Yo row repeats the user's own line with the same score format. Its title comes
			// from the profile's sex setting, not from the reply row.
			Yo.SetActive(true);
			NUnityUtils.GetChildFromParent(Yo, "Name").GetComponent<TextMesh>().text = name;
			NUnityUtils.GetChildFromParent(Yo, "Rank").GetComponent<TextMesh>().text = myPlaceInTable.ToString();
			NUnityUtils.GetChildFromParent(Yo, "Score").GetComponent<TextMesh>().text = FormatScore(myScore);
		}
		
		/// <summary>
		/// A profile tap starts the profile transition and removes the touch listener; the scene
		/// changes when that animation ends. Every name is then passed on to the notification and
		/// ranking handlers, which ignore names they do not know.
		/// </summary>
		private void OnTouchPartial(string gameobjname) {
			switch(gameobjname) { // Doctor Profile
				case "spMM_hud_userpanel":
					mAC_Metamap.GotoState("AC_Metamap_GotoProfile");
					
					RemoveEventListener(EnumNSceneFunctionalities.OnTouchCollider_Release, OnTouchHandler);
					break;
			}
			TouchReleaseNotifications_Partial(gameobjname);
			OnTouch_RankingPartial(gameobjname);
		}
		
		/// <summary>
		/// The end of the profile transition changes to TV_Profile with no parameters. Every
		/// animation name also goes on to the notification and ranking end handlers.
		/// </summary>
		private void OnAnimationEnd_Metamap_Partial(NEnumAnimationState state, string animation) {
			switch (animation) {
			case "AC_Metamap_GotoProfile":
					mAC_Metamap.GotoState("AC_Metamap_GotoProfileEnded");
					WrapperReference.ChangeScene(NEnumScenes.TV_Profile, null);
					break;
			}
			onAnimEndNotifications_Partial(animation);
			onAnimationsEnd_RankingPartial(animation);
		}
		
		/// <summary>
		/// Called only when mPM_Incoming is not null. A return from the profile plays the appear
		/// transition with sound; anything else goes straight to rest.
		/// </summary>
		private void checkComingFrom_Partial() {
			if (mPM_Incoming.HasProperty("cameFrom_profile")) {
				mAC_Metamap.GotoState("AC_Metamap_Transition_appear");
				mSoundManager.PlaySound("sounds/ventana_in_" + NMath.RandomClamp(1, 2));
			}
			else {
				mAC_Metamap.GotoState("AC_Metamap_Transition_stand");
			}
		}
		#endregion
		
		/// <summary>
		/// Each update checks mCurrentPopUp itself, so at most one list scrolls in a frame.
		/// </summary>
		private void PopUpsUpdate_Partial() {
			NotificationsUpdate_Partial();
			RankingUpdate_Partial();
		}
		/// <summary>
		/// Drag state machine on the first entry of WrapperReference.TouchCollection. No touch
		/// resets it to WaitingForTouch, and a new touch becomes Touched and records the anchor. On
		/// the next frame it moves to DecidingTouchPurpose, which turns into Scrolling only once
		/// the touch has moved more than 10 from the anchor. The anchor is then reset, so the
		/// content does not jump by that distance, and a short tap never moves the content.
		/// </summary>
		private void scrollMovement(GameObject Content) {
			if(WrapperReference.TouchCollection.Count == 0) {
				mScrollableStatus = NEnum_ScrollablePopUpStatus.WaitingForTouch;
			}
			
			if(WrapperReference.TouchCollection.Count != 0 && mScrollableStatus == NEnum_ScrollablePopUpStatus.WaitingForTouch) {
				mScrollableStatus = NEnum_ScrollablePopUpStatus.Touched;
			}
			
			switch(mScrollableStatus) {
				case NEnum_ScrollablePopUpStatus.None:
					break;
				
				case NEnum_ScrollablePopUpStatus.WaitingForTouch:
					break;
				
				case NEnum_ScrollablePopUpStatus.Touched:
					NTouchLocation touch = WrapperReference.TouchCollection[0];
					firstTouchPosition = touch.Position;
					initialYContentPosition = Content.transform.localPosition.y; ;
					
					mScrollableStatus = NEnum_ScrollablePopUpStatus.DecidingTouchPurpose;
					break;
				
				case NEnum_ScrollablePopUpStatus.DecidingTouchPurpose:
					touch = WrapperReference.TouchCollection[0];
					if(Vector2.Distance(firstTouchPosition, touch.Position) > 10.0f) {
						mScrollableStatus = NEnum_ScrollablePopUpStatus.Scrolling;
						firstTouchPosition = touch.Position;
						initialYContentPosition = Content.transform.localPosition.y; ;
					}
					break;
				
				// Content y follows the touch at 0.01 per unit: a touch 200 below the anchor gives
				// offSetY 2 and sets the content to its anchored y − 2. The caller clamps the
				// result afterwards.
				case NEnum_ScrollablePopUpStatus.Scrolling:
					touch = WrapperReference.TouchCollection[0];
					float offSetY = firstTouchPosition.y - touch.Position.y;
					offSetY = firstTouchPosition.y - touch.Position.y;
					offSetY *= 0.01f;
					Content.transform.localPosition = new Vector3(Content.transform.localPosition.x, initialYContentPosition - offSetY, Content.transform.localPosition.z);
					break;
			}
		}
		
		/// <summary>
		/// Online layout. Every panel is scaled to twice the right edge over 16, so an edge at 8
		/// gives 1.0. The panels then form three rows. Three sit at 50% down, at -60%, 0 and +60%
		/// of the half-width; two sit at 67.5%, at ∓30%; three sit at 85%. Lerp(0, 0, ratiof) is
		/// simply 0, which centers atoderm and whiteObjective.
		/// </summary>
		void ComputeResponsiveSpectrum_Partial(Vector3 leftBottom, Vector3 rightTop) {
			#region Ajuste por el responsive
			GameObject go_sensibio = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_sensibio");
			GameObject go_atoderm = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_atoderm");
			GameObject go_photoderm = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_photoderm");
			GameObject go_cicabio = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_cicabio");
			GameObject go_sebium = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_sebium");
			GameObject go_node = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_node");
			GameObject go_whiteobjective = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_whiteObjective");
			GameObject go_hydrabio = NUnityUtils.GetChildFromParent(mGOP_Spectrums, "spMM_content_hydrabio");
			
			float scale_to_screen_multiplier = 16.0f;
			Vector3 wanted_scale = new Vector3((rightTop.x * 2.0f) / scale_to_screen_multiplier, (rightTop.x * 2.0f) / scale_to_screen_multiplier, 1.0f);
			
			go_hydrabio.transform.localScale = go_whiteobjective.transform.localScale = go_node.transform.localScale = go_sebium.transform.localScale = go_cicabio.transform.localScale = go_photoderm.transform.localScale = go_atoderm.transform.localScale = go_sensibio.transform.localScale = wanted_scale;
			
			float ratiof = 0.6f;
			
			Vector3 newPos = go_sensibio.transform.localPosition;
			newPos.x = NMath.Lerp(0.0f, leftBottom.x, ratiof);
			newPos.y = NMath.Lerp(rightTop.y, leftBottom.y, 0.5000f);
			go_sensibio.transform.localPosition = newPos;
			
			newPos = go_atoderm.transform.localPosition;
			newPos.x = NMath.Lerp(0.0f, 0.0f, ratiof);
			newPos.y = NMath.Lerp(rightTop.y, leftBottom.y, 0.5000f);
			go_atoderm.transform.localPosition = newPos;
			
			newPos = go_photoderm.transform.localPosition;
			newPos.x = NMath.Lerp(0.0f, rightTop.x, ratiof);
			newPos.y = NMath.Lerp(rightTop.y, leftBottom.y, 0.5000f);
			go_photoderm.transform.localPosition = newPos;
			
			newPos = go_cicabio.transform.localPosition;
			newPos.x = NMath.Lerp(0.0f, leftBottom.x, ratiof / 2.0f);
			newPos.y = NMath.Lerp(rightTop.y, leftBottom.y, 0.675f);
			go_cicabio.transform.localPosition = newPos;
			
			newPos = go_sebium.transform.localPosition;
			newPos.x = NMath.Lerp(0.0f, rightTop.x, ratiof / 2.0f);
			newPos.y = NMath.Lerp(rightTop.y, leftBottom.y, 0.675f);
			go_sebium.transform.localPosition = newPos;
			
			newPos = go_node.transform.localPosition;
			newPos.x = NMath.Lerp(0.0f, leftBottom.x, ratiof);
			newPos.y = NMath.Lerp(rightTop.y, leftBottom.y, 0.85f);
			go_node.transform.localPosition = newPos;
			
			newPos = go_whiteobjective.transform.localPosition;
			newPos.x = NMath.Lerp(0.0f, 0.0f, ratiof);
			newPos.y = NMath.Lerp(rightTop.y, leftBottom.y, 0.85f);
			go_whiteobjective.transform.localPosition = newPos;
			
			newPos = go_hydrabio.transform.localPosition;
			newPos.x = NMath.Lerp(0.0f, rightTop.x, ratiof);
			newPos.y = NMath.Lerp(rightTop.y, leftBottom.y, 0.85f);
			go_hydrabio.transform.localPosition = newPos;
			#endregion
		}
	}
	
}
