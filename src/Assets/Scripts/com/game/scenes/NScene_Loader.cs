/*
 * Sets up persistence and the database connection, then plays a short transition and opens the
 * login scene. Initialize finds the title, loader animation and background, positions them for the
 * screen and starts connecting. OnConnectionDatabaseHandler sets the connection status and, after
 * a timer, switches mCurrentState to TransitionToLogin. Update then animates for about one second
 * and finally changes scene once.
 */
using System;

using UnityEngine;

using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
using Assets.Scripts.com.dravazo.framewok.core.math;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.dravazo.framewok.components.sound;

using Scripts.com.game.rentevel.data;
using Scripts.com.game.rentevel.persistence;
using Scripts.com.game.rentevel.database;

using Scripts.com.game.trivia_engine.configuration;
using Assets.Scripts.com.game.scenes.data;

namespace Assets.Scripts.com.game.scenes
{
	public class NScene_Loader : NBaseScene
	{
		#region PRIVATE_MEMBERS
		private GameObject mGO_Title = null;
		private GameObject mGO_AnimationLoader = null;
		private GameObject mGO_Background = null;

		private TV_Database mDatabase = null;

		/// <summary>
		/// Moves from ConnectingDatabase to TransitionToLogin, then GoToLogin, then None; Update
		/// acts only on the middle two states.
		/// </summary>
		private EnumTV_LoaderState mCurrentState;

		private Vector3 mInitPosition_LoaderAnimation;
		private Vector3 mInitPosition_Title;
		private Vector3 mFinalPosition_Title;

		private float mLerpTime = 0;
		/// <summary>
		/// Counts reconnect attempts after failed connections; OnConnectionDatabaseHandler checks
		/// it to decide when to stop retrying.
		/// </summary>
		private Int32 mConnectionAttemps = 0;

		private NSoundManager mSoundManager = null;
		#endregion PRIVATE_MEMBERS					

		#region CONSTRUCTORS
		public NScene_Loader ()
		{
		}
		#endregion CONSTRUCTORS

		#region PUBLIC_METHODS
		public override void Initialize ()
		{
			base.Initialize ();

			WrapperReference.ChangeFrameRate(30);

			mLerpTime = 0;
			mConnectionAttemps = 0;
			mCurrentState = EnumTV_LoaderState.ConnectingDatabase;
			
			// Reference child objects
			mGO_Title = GameObject.Find("spTitle");
			// ComputeResponsiveBackground reads these objects, so these lookups must run before
			// it.
			mGO_AnimationLoader = GameObject.Find("GO_AnimationLoader");
			mGO_Background = GameObject.Find("spLoginBG");

			// Compute screen center and resposvice positions
			ComputeResponsiveBackground();

			// Initialize static persistence
			NPersistence_Manager.CTor();

			// Initialize databse
			mDatabase = TV_Database.Initialize(OnConnectionDatabaseHandler);
			// Each connection attempt reports back through OnConnectionDatabaseHandler, which was
			// registered just above.
			mDatabase.Connect();

			// Sound activate
			this.mSoundManager = NUnityUtils.CreateSoundManager(this.mUnityScene.gameObject, "rentevel_ss");
		}

		/// <summary>
		/// Places the loader 0.5 units above the top-left screen point's y and records the start
		/// positions that Update animates from. It also derives the title's end height from the
		/// bottom-right point using NMath.Lerp with 0.9, so the title's end position follows the
		/// screen's bottom edge.
		/// </summary>
		private void ComputeResponsiveBackground()
		{
			Vector3 topLeft = Vector3.zero;
			Vector3 bottomRight  = Vector3.zero;

			NUnityUtils.ComputeResponsiveScreenPoints(Camera.allCameras[0], out topLeft, out bottomRight);

			// Set width of Loading Animation
			Vector3 changer = mGO_AnimationLoader.transform.localPosition;
			changer.y = topLeft.y + 0.5f;
			mGO_AnimationLoader.transform.localPosition = changer;

			mInitPosition_LoaderAnimation = changer;
			mInitPosition_Title = mGO_Title.transform.localPosition;

			mFinalPosition_Title = mInitPosition_Title;
			mFinalPosition_Title.y = NMath.Lerp(0.0f, bottomRight.y, 0.9f);
		}

		private void OnConnectionDatabaseHandler(Boolean isConnected)
		{
			if(isConnected)
			{
				// Update persistence
				WrapperReference.CreateCallbackTimer(2500,
					()=>
					{
						mCurrentState = EnumTV_LoaderState.TransitionToLogin;

						mSoundManager.PlaySound("sounds/ventana_out", false, 0.2f, true);
						mSoundManager.PlaySound("sounds/inicia_juego", false, 1f, true);
					});

				// The persistence update and the Online status take effect at once; only the
				// transition waits for the 2500 ms timer.
				NPersistence_Manager.Instance.UpdateFromDatabaseInChunks(null);

				TV_StaticSettings.ConnectionStatus = EnumTV_ConnectionStatus.Online;
			}
			else
			{
				// Reconnect while atttemps does not excedeed
				WrapperReference.CreateCallbackTimer(500, 
					()=>{
						// On the first failure, attempts is 0, so it reconnects and the count
						// becomes 1. A second failure finds 1 and falls back to Persistence, so
						// there are two connection attempts in all before the app goes offline.
						if(mConnectionAttemps == 1)
						{
							// Set connection status to offline/Persistence
							TV_StaticSettings.ConnectionStatus = EnumTV_ConnectionStatus.Persistence;
							mCurrentState = EnumTV_LoaderState.TransitionToLogin;

							mSoundManager.PlaySound("sounds/ventana_out", false, 0.2f, true);
							mSoundManager.PlaySound("sounds/inicia_juego", false, 1f, true);
						}
						else
						{
							// Try again
							mDatabase.Connect();
							mConnectionAttemps++;
						}
					});
			}
		}

		public override void Update (float dt)
		{
			base.Update(dt);

			switch (mCurrentState)
			{
			case EnumTV_LoaderState.TransitionToLogin:
				// mLerpTime grows by dt each frame and is clamped at 1, so the transition lasts
				// about one second. Over that time the title scale runs from 0.6 to 0.4, the
				// background alpha from 0 to 1, and the loader moves 1 unit down.
				mLerpTime += (dt * 1.0f);
				mLerpTime = mLerpTime >= 1.0f ? 1.0f : mLerpTime;

				// Title
				Vector3 tempTitle = mGO_Title.transform.localPosition;
				tempTitle.y = NMath.Lerp(mInitPosition_Title.y, mFinalPosition_Title.y, mLerpTime);
				mGO_Title.transform.localPosition = tempTitle;

				Vector3 tempTitleScale = mGO_Title.transform.localScale; 
				tempTitleScale.x = tempTitleScale.y = NMath.Lerp(0.6f, 0.4f, mLerpTime);
				mGO_Title.transform.localScale = tempTitleScale;

				// Background
				SpriteRenderer sprRender = mGO_Background.GetComponent<SpriteRenderer>();
				Color tempColor = sprRender.color;

				tempColor.a = NMath.Lerp(0.0f, 1.0f, mLerpTime);
				sprRender.color = tempColor;

				// Loading Animation
				Vector3 tempLoader = mGO_AnimationLoader.transform.localPosition;
				tempLoader.y = NMath.Lerp(mInitPosition_LoaderAnimation.y, mInitPosition_LoaderAnimation.y
					- 1.0f, mLerpTime);
				mGO_AnimationLoader.transform.localPosition = tempLoader;
				if(mLerpTime >= 1.0f)
				{
					mCurrentState = EnumTV_LoaderState.GoToLogin;
				}
				break;
			case EnumTV_LoaderState.GoToLogin:
				// Setting None first makes ChangeScene run only once, even if Update is called
				// again.
				mCurrentState = EnumTV_LoaderState.None;
				WrapperReference.ChangeScene(NEnumScenes.TV_Login);
				break;
			}
		}

		internal override void DestroyScene ()
		{
			base.DestroyScene();
		}
		#endregion PUBLIC_METHODS
	}
}
