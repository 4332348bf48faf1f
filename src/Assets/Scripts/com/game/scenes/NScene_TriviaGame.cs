/*
 * Hosts the trivia game, forwarding the scene lifecycle to a TV_RentevelGame. Initialize attaches
 * a sound manager and builds the game from the parameters passed to the constructor, and Update
 * drives it each frame. When the application pauses or resumes, the logged-in user's database
 * session is removed or reactivated.
 */
using Assets.Scripts.com.dravazo.framewok.components.sound;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.core.events;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
using Assets.Scripts.com.dravazo.framewok.utils;
using Scripts.com.game.rentevel;
using Scripts.com.game.rentevel.data;
using Scripts.com.game.rentevel.database;
using Scripts.com.game.trivia_engine.configuration;
using UnityEngine;

namespace Assets.Scripts.com.game.scenes
{   
    public class NScene_TriviaGame : NBaseScene
    {
        private GameObject mGOP_Trivia;
        /// <summary>
        /// Holds the constructor's parameters; Initialize uses them, and so does the resume branch,
        /// which reads "spectrum" and "level".
        /// </summary>
        private NDynamicObject mParameters;
        
        private TV_RentevelGame mRentevelGame;
        private NSoundManager mSoundManager;

        public NScene_TriviaGame(NDynamicObject parameters)
        {
            mParameters = parameters;
        }
        
        public override void Initialize()
        {
            base.Initialize();

            // The sound manager is created on the Unity scene object before the game, because the
            // game's constructor receives it.
            mSoundManager = NUnityUtils.CreateSoundManager(mUnityScene.gameObject, "rentevel_ss");
            mGOP_Trivia = GameObject.Find("GO_TriviaEngine");
            
            mRentevelGame = new TV_RentevelGame(this, mGOP_Trivia, mSoundManager);
            mRentevelGame.InitializeGame(mParameters);
        }

        public override void Update(float dt)
        {
            base.Update(dt);
            mRentevelGame.Update(dt);
        }

        internal override void DestroyScene()
        {
            // The game is freed before base.DestroyScene.
            mRentevelGame.Free();
            mRentevelGame = null;

            base.DestroyScene();
        }

        public override void OnApplicationPause(NApplicationPauseEvent pauseStatus)
        {
            // Session calls are made only when a user ID greater than zero is set.
            if (TV_StaticSettings.UserData.IdDoctor > 0)
            {
                switch (pauseStatus)
                {
                    case NApplicationPauseEvent.InPause:
                        TV_Database.Instance.DB_RemoveSession((int)TV_StaticSettings.UserData.IdDoctor, 
                            delegate (bool result) {
                                WrapperReference.Log("NScene_Login::OnApplicationPause::DB_RemoveSessionGame> The result is: " + result);
                            }
                        );    
                    break;

                    case NApplicationPauseEvent.Playing:
                        // An empty spectator access code is sent as null.
                        string tmp = TV_StaticSettings.AccessCodeSpectator_SignedIn == string.Empty ? null : TV_StaticSettings.AccessCodeSpectator_SignedIn;
                        // Reactivation reuses the spectrum, cast to int, and the level this scene
                        // was started with.
                        TV_Database.Instance.DB_ActiveSessionGame(
                            (int)TV_StaticSettings.UserData.IdDoctor,
                            tmp,
                            (int)mParameters.Read<EnumTV_Spectrum>("spectrum"),
                            mParameters.Read<int>("level"), 
                            delegate (bool result) {
                                WrapperReference.Log("NScene_Login::OnApplicationPause::DB_ActiveSessionGame> The result is: " + result);
                            }
                        );
                    break;
                }
            }  
        }
    }
}
