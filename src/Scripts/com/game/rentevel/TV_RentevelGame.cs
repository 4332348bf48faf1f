/*
 * Runs one trivia level: it loads the HUD art and the question group, starts the trivia engine,
 * scores the play when it ends and sends the result to storage, the ranking and email reports. The
 * constructor connects the trivia component's end event to OnEnd_TriviaGame. InitializeGame then
 * reads the level and spectrum, builds the HUD and gets questions from persistence, from a
 * database callback or from offline data; each source ends in OnGetQuestionsFromDatabase, which
 * starts the trivia. Update slides the HUD in, drives the scorecard and confirmation parts and
 * shrinks the timer bar. When a level ends, a doctor's result is saved and shown at once, a
 * spectator's waits for the confirmation popup, and offline play only shows the scorecard.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
using Assets.Scripts.com.dravazo.framewok.components.animation;
using Assets.Scripts.com.dravazo.framewok.utils;
using Scripts.com.game.trivia_engine.configuration;
using Scripts.com.game.trivia_engine.components;
using Scripts.com.game.trivia_engine;
using Scripts.com.game.trivia_engine.data;
using Scripts.com.game.rentevel.data;
using Scripts.com.game.trivia_engine.minigames.normal;
using Assets.Scripts.com.game.scenes;
using Scripts.com.game.rentevel.persistence;
using Scripts.com.game.rentevel.database;
using Scripts.com.game.rentevel.database.game_data;
using Scripts.com.game.rentevel;
using Assets.Scripts.com.dravazo.framewok.components.scene;
using Assets.Scripts.com.dravazo.framework.core.input.touch;
using Assets.Scripts.com.dravazo.framewok.core.math;
using System.Linq;
using Assets.Scripts.com.dravazo.framewok.components.sound;

namespace Scripts.com.game.rentevel
{
    public partial class TV_RentevelGame
    {
        //-------------------------------------------------------
        // A. References
        //-------------------------------------------------------
        private NBaseScene mBaseScene;
        //-------------------------------------------------------
        // B. Others
        //-------------------------------------------------------
        private GameObject mGOP_Trivia;
        // HUD references
        private GameObject mGOP_HudMaster;
        /// <summary>
        /// The HUD bar, found under GOP_HudMaster; its SpriteRenderer is destroyed once it has been
        /// sized.
        /// </summary>
        private GameObject mGO_Hud;
        /// <summary>
        /// The text child of the HUD, which shows the user's name or the offline notice.
        /// </summary>
        private GameObject mGO_Text;
        /// <summary>
        /// Opaque colour quad built in ProcessHudColor; Update sets its x-scale to the fraction of
        /// question time left.
        /// </summary>
        private GameObject mGO_TimerMask;
        // Engine
        private TV_TriviaComponent mTriviaComponent;
        // SpeechBalloon
        private GameObject mGOP_EffectResponsive;
        /// <summary>
        /// Plays the correct or incorrect effect; the constructor's listener returns it to stand
        /// after either one.
        /// </summary>
        private NAnimationController mAC_EffectResponsive;
        // Background changer
        private Sprite mSprite_Container_Male_Good;
        /// <summary>
        /// Only the set that matches TV_StaticSettings.UserData.Sex is loaded in InitializeGame;
        /// the other set stays null.
        /// </summary>
        private Sprite mSprite_Container_Male_Neutral;
        private Sprite mSprite_Container_Male_Bad;
        private Sprite mSprite_Container_Female_Good;
        private Sprite mSprite_Container_Female_Neutral;
        private Sprite mSprite_Container_Female_Bad;
        // Question groups
        private dtTV_QuestionGroup mOriginalQG;
        /// <summary>
        /// mOriginalQG is kept unchanged for restarts, while mTemporalQG is the copy for one play,
        /// narrowed to a random subset and passed to the engine by ref.
        /// </summary>
        private dtTV_QuestionGroup mTemporalQG;
        /// <summary>
        /// Read from the "level" parameter, or 1 offline; the scorecard title and the report texts
        /// show it.
        /// </summary>
        private int mLevel;
        /// <summary>
        /// The sum of TimeToAnswer over the chosen questions; both the time bonus and the maximum
        /// possible score use it.
        /// </summary>
        private float mTotalTimeToPlay;
        private EnumTV_Spectrum mSheetName_Spectrum;
        // Transition
        private bool mDoTransition;
        /// <summary>
        /// Grows from 0 to 1 at three units per second, so the HUD slide takes about a third of a
        /// second.
        /// </summary>
        private float mTransition_TimeAccum;
        // Sound
        private NSoundManager mSoundManager;
        // Current result
        private EnumTV_Spectrum mCurrentGama;
        /// <summary>
        /// Holds the result of the last finished level, set in OnEnd_TriviaGame so the confirmation
        /// path can later write the same score history row.
        /// </summary>
        private EnumTV_GameLevel mCurrentLevel;
        private int mCurrentScoreGained;
        private EnumTV_LevelStars mCurrentStarsWinned;
        //-------------------------------------------------------
        // Constructors
        //-------------------------------------------------------
        public TV_RentevelGame(NBaseScene baseScene, GameObject gop_trivia, NSoundManager sound_manager)
        {
            // Only references are stored here; InitializeGame sets up the level itself.
            this.mBaseScene = baseScene;
            this.mGOP_Trivia = gop_trivia;
            this.mSoundManager = sound_manager;

            mGOP_EffectResponsive = GameObject.Find("GOP_Effect_responsive");
            mAC_EffectResponsive = mGOP_EffectResponsive.GetComponent<NAnimationController>();
            // The correct and incorrect effects return to stand when they finish; other animations
            // are left as they are.
            this.mAC_EffectResponsive.AddEventListener(NEnumAnimationState.OnAnimationEnd, delegate(NEnumAnimationState aState, string animation)
                {
                    switch (animation)
                    {
                        case "anim_trivia_statusEffect_show_incorrect":
                        case "anim_trivia_statusEffect_show_correct":
                            this.mAC_EffectResponsive.GotoState("anim_trivia_statusEffect_stand");
                            break;
                    }
                });

            mTriviaComponent = this.mGOP_Trivia.GetComponent<TV_TriviaComponent>();
            // Gives the component this game, so it can reach the game's public members.
            this.mTriviaComponent.SetGameReference(this);
            // Every finished trivia arrives in OnEnd_TriviaGame, including plays started by
            // RestartGame.
            this.mTriviaComponent.AddEventListener_EndTrivia(EnumTV_EngineState.EndTrivia, this.OnEnd_TriviaGame);
        }
        //-------------------------------------------------------
        // Properties
        //-------------------------------------------------------
        public int Level { get { return mLevel; } }
        public EnumTV_Spectrum SheetName_Spectrum { get { return mSheetName_Spectrum; } }
        public NSoundManager SoundManager { get { return mSoundManager; } }
        public NAnimationController AC_EffectResponsive { get { return mAC_EffectResponsive; } }


        //-------------------------------------------------------
        // Methods
        //-------------------------------------------------------
        /// <summary>
        /// Initialize sprites
        /// </summary>
        public void InitializeGame(NDynamicObject parameters)
        {
            // Import sprites
            string import_folder = "rentevel/trivia/";
            // The default label shares the male branch, so any sex value other than Female loads
            // the male sprites.
            switch (TV_StaticSettings.UserData.Sex)
            {
                case EnumTV_UserSex.Male:
                default: { mSprite_Container_Male_Good = NUnityUtils.CreateSprite(import_folder + "spTV_Question_Container_good_male");
                           mSprite_Container_Male_Neutral = NUnityUtils.CreateSprite(import_folder + "spTV_Question_Container_neutral_male");
                           mSprite_Container_Male_Bad = NUnityUtils.CreateSprite(import_folder + "spTV_Question_Container_bad_male");

                    break;
                }

                case EnumTV_UserSex.Female: { mSprite_Container_Female_Good = NUnityUtils.CreateSprite(import_folder + "spTV_Question_Container_good_female");
                                              mSprite_Container_Female_Neutral = NUnityUtils.CreateSprite(import_folder + "spTV_Question_Container_neutral_female");
                                              mSprite_Container_Female_Bad = NUnityUtils.CreateSprite(import_folder + "spTV_Question_Container_bad_female");
                    break;

                }
            }

            // This needs the sprites loaded just above; the question container starts in the
            // neutral state.
            this.ChangeBackgroundContainer(EnumTV_AnswerState.Neutral);


            // Transition
            mDoTransition = true;
            // With mDoTransition set, Update slides the HUD from y = 1, set further down, to 0.
            this.mTransition_TimeAccum = 0F;

            // Obtain sheetName
            if (!TV_StaticSettings.IsPlayingOffline)
            {
                // Online play requires the level and spectrum to be in the scene parameters.
                this.mLevel = parameters.Read<int>("level");
                mSheetName_Spectrum = parameters.Read<EnumTV_Spectrum>("spectrum");
            }
            else
            {
                // Offline play always uses level 1 of a fixed spectrum.
                this.mLevel = 1;
                this.mSheetName_Spectrum = EnumTV_Spectrum.Sensibio;
            }

            // The mere presence of the key starts the transition; its value is not read.
            if (parameters.HasProperty("cameFrom_levelSelect"))
            {
                mTriviaComponent.TransitionFromLevelSelect();
            }

            // The scorecard and confirmation are set up before any questions load, because the
            // question callback and the end of the level both use them.
            this.InitializeScorecard();
            this.InitializeConfirmation();

            // HUD
            this.mGOP_HudMaster = GameObject.Find("GOP_HudMaster");
            // The HUD starts one unit above its place, and Update lerps it down.
            this.mGOP_HudMaster.transform.localPosition = new Vector3(0F, 1F, 0F);

            this.mGO_Hud = NUnityUtils.GetChildFromParent(mGOP_HudMaster, "spMM_hud");
            this.mGO_Text = NUnityUtils.GetChildFromParent(mGO_Hud, "text");

            if (!TV_StaticSettings.IsPlayingOffline)
            {
                this.mGO_Text.GetComponent<TextMesh>().text = TV_StaticSettings.UserData.Name + " " + TV_StaticSettings.UserData.LastName;
            }
            else
            {
                this.mGO_Text.GetComponent<TextMesh>().text = "¡Jugando desconectado!";
            }

            Vector3 leftBottom = Vector3.zero;
            Vector3 rightTop = Vector3.zero;
            // Gets the screen's world-space corners from the first camera; the HUD and effect
            // layouts below are scaled from them.
            NUnityUtils.ComputeResponsiveScreenPoints(Camera.allCameras[0], out leftBottom, out rightTop);

            this.ComputeResponsiveHud(leftBottom, rightTop);
            this.ComputeResponsiveEffects(leftBottom, rightTop);
            // Creates mGO_TimerMask, which Update uses from here on.
            this.ProcessHudColor(mSheetName_Spectrum);
            this.ProcessHudSilouthe(mSheetName_Spectrum);

            // Process QuestionGroup
            dtTV_QuestionGroup questionGroupForGame = dtTV_QuestionGroup.Empty;
            // Persistence is tried first, and a group counts as found only if its question list is
            // non-null and holds at least one question.
            this.GetQuestionGroupFromDatabaseOrPersistence(mSheetName_Spectrum, mLevel, out questionGroupForGame);


            // On Finish Processing Questions
            if (questionGroupForGame.Questions != null && questionGroupForGame.Count > 0)
            {
                // Cached questions start the game at once, even when online.
                this.OnGetQuestionsFromDatabase(questionGroupForGame);
            }
            else if (!TV_StaticSettings.IsPlayingOffline)
            {
                // Getting questions from worksheet
                if (TV_Database.Instance != null)
                {
                    // This call is asynchronous: the game starts when the database calls
                    // OnGetQuestionsFromDatabase back; the sheet name is "gama_" followed by the
                    // spectrum's number.
                    TV_Database.Instance.DB_GetQuestionsAndAnswers(mSheetName_Spectrum, ParseSpectrumEnumToSheetName(mSheetName_Spectrum), mLevel,this.OnGetQuestionsFromDatabase);
                }
                else
                {
                    // Without a database the level never starts; only the error is logged.
                    WrapperReference.LogError("TV_RentevelGame::InitializeGame> TV_Database is not instanced!");
                }
            }
            else
            {
                // Offline, the group comes from CreateForOfflineMode and takes the same path as
                // downloaded questions.
                dtTV_QuestionGroup qgOffline = dtTV_QuestionGroup.CreateForOfflineMode(mSheetName_Spectrum, ParseSpectrumEnumToSheetName(mSheetName_Spectrum), mLevel);
                OnGetQuestionsFromDatabase(qgOffline);
            }
        }

        /// <summary>
        /// Scans the persisted spectrum entries for the mSheetName_Spectrum and mLevel fields and
        /// takes the first group in an entry whose DifficultyGroup equals the level. The break
        /// leaves only the inner loop, so if several entries share the spectrum, the last one with
        /// a match wins. With a null list or no match, the result stays Empty.
        /// </summary>
        private void GetQuestionGroupFromDatabaseOrPersistence(EnumTV_Spectrum spectrum, int level, out dtTV_QuestionGroup questionGroupForGame)
        {
            bool isNewQGFound = false;
            questionGroupForGame = dtTV_QuestionGroup.Empty;
            List<dtTV_SpectrumQuestions> spectrumQuestions = NPersistence_Manager.Instance.General.SpectrumQuestions;
            for (int i = 0; spectrumQuestions != null && i < spectrumQuestions.Count; i++)
            {
                dtTV_SpectrumQuestions specQ = spectrumQuestions[i];
                if (specQ.Spectrum == this.mSheetName_Spectrum)
                {
                    for (int j = 0; j < specQ.QuestionGroups.Count; j++)
                    {
                        dtTV_QuestionGroup qg = specQ.QuestionGroups[j];
                        if (qg.DifficultyGroup == this.mLevel)
                        {
                            isNewQGFound = true;
                            questionGroupForGame = qg;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the spectrum-coloured top bar from two 8 × 0.7585 quads placed under go_back; a
        /// spectrum not listed keeps white.
        /// </summary>
        private void ProcessHudColor(EnumTV_Spectrum spectrum)
        {
            GameObject go_top = NUnityUtils.GetChildFromNestedParents(mGO_Hud, "go_back");
            Color color = Color.white;
            switch (spectrum)
            {
                case EnumTV_Spectrum.Sensibio: color = NScene_Metamap.Sensibio_Color; break;
                case EnumTV_Spectrum.AtoDerm: color = NScene_Metamap.Atoderm_Color; break;
                case EnumTV_Spectrum.Cicabio: color = NScene_Metamap.Cicabio_Color; break;
                case EnumTV_Spectrum.Node: color = NScene_Metamap.Node_Color; break;
                case EnumTV_Spectrum.PhotoDerm: color = NScene_Metamap.Photoderm_Color; break;
                case EnumTV_Spectrum.Sebium: color = NScene_Metamap.Sebium_Color; break;
                case EnumTV_Spectrum.WhiteObjective: color = NScene_Metamap.WhiteObjective_Color; break;
                case EnumTV_Spectrum.Hydrabio: color = NScene_Metamap.Hydrabio_Color; break;
            }

            // An alpha of 160/255, about 0.63, keeps the back quad translucent, so it shows the
            // full length the timer bar shrinks from.
            color.a = 160F / 255F;
            GameObject primitive_quad = NUnityUtils.CreatePrimitiveQuad(8F,.7585F, color);
            NUnityUtils.SetGameobjectParent(go_top, primitive_quad);
            primitive_quad.transform.localScale = new Vector3(1F, 1F, 1F);
            primitive_quad.transform.localPosition = new Vector3(0F, 0.1F, 0F);
            primitive_quad.name = "primitive_quad_bg";

            color.a = 1F;
            GameObject go_primitive_top = NUnityUtils.CreatePrimitiveQuad(8F,.7585F, color);
            NUnityUtils.SetGameobjectParent(go_top, go_primitive_top);
            go_primitive_top.transform.localScale = new Vector3(1F, 1F, 1F);
            // z is moved by -0.00001 so that the opaque quad sits just in front of the translucent
            // one at the same place.
            go_primitive_top.transform.localPosition = new Vector3(0F, 0.1F, -0.00001F);
            go_primitive_top.name = "go_primitive_top";

            // Update scales this quad's x from 1 down to 0 as question time runs out.
            this.mGO_TimerMask = go_primitive_top;
        }

        /// <summary>
        /// Swaps the HUD silhouette sprite for the spectrum's sprite; a spectrum not listed keeps
        /// the sprite set in the scene.
        /// </summary>
        private void ProcessHudSilouthe(EnumTV_Spectrum spectrum)
        {
            GameObject goSilouthe = NUnityUtils.GetChildFromNestedParents(mGO_Hud, "go_silouthe");
            SpriteRenderer spSilouthe = goSilouthe.GetComponent<SpriteRenderer>();

            string import_folder = "rentevel/trivia/spHudSilouthe_";
            switch (spectrum)
            {
                case EnumTV_Spectrum.Sensibio:
                    spSilouthe.sprite = NUnityUtils.CreateSprite(import_folder + "sensibio");
                    break;

                case EnumTV_Spectrum.AtoDerm:
                    spSilouthe.sprite = NUnityUtils.CreateSprite(import_folder + "atoderm");
                    break;

                case EnumTV_Spectrum.Cicabio:
                    spSilouthe.sprite = NUnityUtils.CreateSprite(import_folder + "cicabio");
                    break;

                case EnumTV_Spectrum.Node:
                    spSilouthe.sprite = NUnityUtils.CreateSprite(import_folder + "node");
                    break;

                case EnumTV_Spectrum.PhotoDerm:
                    spSilouthe.sprite = NUnityUtils.CreateSprite(import_folder + "photoderm");
                    break;

                case EnumTV_Spectrum.Sebium:
                    spSilouthe.sprite = NUnityUtils.CreateSprite(import_folder + "sebium");
                    break;

                case EnumTV_Spectrum.WhiteObjective:
                    spSilouthe.sprite = NUnityUtils.CreateSprite(import_folder + "whiteObjective");
                    break;

                case EnumTV_Spectrum.Hydrabio:
                    spSilouthe.sprite = NUnityUtils.CreateSprite(import_folder + "hydrabio");
                    break;
            }
        }

        /// <summary>
        /// Looks up the container by name on every call, then picks the sprite by user sex and
        /// answer state; only Female and Male select a sprite, and any other sex or state leaves
        /// the current one.
        /// </summary>
        public void ChangeBackgroundContainer(EnumTV_AnswerState state)
        {
            // Find sprite game object
            GameObject go_background_container = NUnityUtils.GetChildFromParent(GameObject.Find("GO_Background"), "spTV_Question_Container");
            SpriteRenderer sprite_renderer = go_background_container.GetComponent<SpriteRenderer>();

            switch (TV_StaticSettings.UserData.Sex)
            {
                case EnumTV_UserSex.Female:
                    {
                        switch (state)
                        {
                            case EnumTV_AnswerState.BadAnswer: sprite_renderer.sprite = mSprite_Container_Female_Bad; break;
                            case EnumTV_AnswerState.Neutral: sprite_renderer.sprite = mSprite_Container_Female_Neutral; break;
                            case EnumTV_AnswerState.GoodAnswer: sprite_renderer.sprite = mSprite_Container_Female_Good; break;
                        }
                        break;
                    }

                case EnumTV_UserSex.Male:
                    {
                        switch (state)
                        {
                            case EnumTV_AnswerState.BadAnswer: sprite_renderer.sprite = mSprite_Container_Male_Bad; break;
                            case EnumTV_AnswerState.Neutral: sprite_renderer.sprite = mSprite_Container_Male_Neutral; break;
                            case EnumTV_AnswerState.GoodAnswer: sprite_renderer.sprite = mSprite_Container_Male_Good; break;
                        }
                        break;
                    }

            }
        }

        /// <summary>
        /// Places the effect 21% of the way from the centre to the left edge and 55% of the way up
        /// to the top edge; with leftBottom.x = -5 and rightTop.y = 3, that gives x = -1.05 and y =
        /// 1.65.
        /// </summary>
        private void ComputeResponsiveEffects(Vector3 leftBottom, Vector3 rightTop)
        {
            Vector3 newPos = mGOP_EffectResponsive.transform.localPosition;
            newPos.x = NMath.Lerp(0F, leftBottom.x, 0.21F);
            newPos.y = NMath.Lerp(0F, rightTop.y, 0.55F);
            mGOP_EffectResponsive.transform.localPosition = newPos;
        }

        private void ComputeResponsiveHud(Vector3 leftBottom, Vector3 rightTop)
        {
            // Compute responsiveness
            SpriteRenderer sr = mGO_Hud.GetComponent<SpriteRenderer>();
            // Scales the HUD to the full screen width, which is twice |leftBottom.x|: a left edge
            // at -4 gives a width of 8, and a sprite 4 units wide gets a ratio of 2.
            float ratio = NMath.Abs(leftBottom.x * 2F) / sr.bounds.size.x;
            mGO_Hud.transform.localScale = new Vector3(ratio, ratio - 0.001F, 1F);

            // Pins the HUD to the top edge by placing its centre half its height below that edge.
            mGO_Hud.transform.localPosition = new Vector3(
                0F,
                rightTop.y - sr.bounds.extents.y,
                mGO_Hud.transform.localPosition.z);

            // The bounds are read above, before the renderer is removed here.
            GameObject.Destroy(sr);
        }

        /// <summary>
        /// Every question source ends here. The incoming group is cloned so the original survives,
        /// and a random sub-group plus a random subset of the configured size (6 offline) make up
        /// this play.
        /// </summary>
        private void OnGetQuestionsFromDatabase(dtTV_QuestionGroup result)
        {
            this.mOriginalQG = result.Clone();
            this.mTemporalQG = this.mOriginalQG.Clone();
            // Select new SubGroup
            this.mTemporalQG.ChooseRandomlySubGroup();

            if (!TV_StaticSettings.IsPlayingOffline)
            {
                this.mTemporalQG.ChooseRandomly(TV_StaticSettings.InitialConfiguration.QuestionsByLevel);
            }
            else
            {
                this.mTemporalQG.ChooseRandomly(6);
            }

            this.mTotalTimeToPlay = 0F;
            for (int i = 0; i < mTemporalQG.Questions.Count; i++)
            {
                // For example, six questions of 10 s each give 60 s.
                mTotalTimeToPlay += mTemporalQG.Questions[i].TimeToAnswer;
            }

            // The group is passed by ref, so the engine works on this same field.
            mTriviaComponent.StartTrivia(ref this.mTemporalQG);

            // The release listener sends touches to the scorecard and to the trivia through
            // OnTouchCollider.
            this.mBaseScene.AddEventListener(EnumNSceneFunctionalities.OnTouchCollider_Release, this.OnTouchCollider);
            this.StartGame_Scorecard();
        }

        /// <summary>
        /// Runs when the trivia engine reports EndTrivia: it scores the play, picks the stars and
        /// sends the result down the doctor, spectator or offline path.
        /// </summary>
        private void OnEnd_TriviaGame(EnumTV_EngineState eState, TV_MinigameController minigame)
        {
            dtTV_InitialConfiguration configuration = TV_StaticSettings.InitialConfiguration;

            if (TV_StaticSettings.IsPlayingOffline)
            {
                // Offline, the rules used below are set to these fixed values.
                configuration.QuestionsByLevel = 6;
                configuration.ScoreByCorrectAnswer = 100F;
                configuration.ScoreByIncorrectAnswer = 0F;
                configuration.ScoreBySecond = 10F;
                configuration.SpectatorBonusPercentage = 5F;
                configuration.Star_1_percentage = 30F;
                configuration.Star_2_percentage = 55F;
                configuration.Star_3_percentage = 85F;
            }

            // SCORECARD ////////////
            float the_score = 0F;
            int corrects = minigame.CorrectAnswer_ByUser;
            int incorrects = minigame.IncorrectAnswer_ByUser;
            float timeSpent = minigame.TimeSpentPlaying;
            // Score = corrects × per-correct + incorrects × per-incorrect + (time allowed − time
            // spent) × per-second. Offline, 5 right, 1 wrong, 60 s allowed and 30 s spent give 500
            // + 0 + 300 = 800.
            the_score += corrects * configuration.ScoreByCorrectAnswer;
            the_score += incorrects * configuration.ScoreByIncorrectAnswer;
            the_score += this.mTotalTimeToPlay * configuration.ScoreBySecond - timeSpent * configuration.ScoreBySecond;

            if (TV_StaticSettings.CampaignIsActive)
            {
                // A campaign multiplies the score before the spectator bonus is applied.
                the_score *= TV_StaticSettings.MultiplierCampaign;
            }

            if (!TV_StaticSettings.IsPlayingOffline)
            {
                // If spectator then use bonus
                EnumTV_LoginCharacter character = TV_StaticSettings.LoginCharacter;
                if (character == EnumTV_LoginCharacter.Spectator)
                {
                    // A 5 percent bonus multiplies the score by 1.05; the percentage is read
                    // directly from TV_StaticSettings.InitialConfiguration.
                    the_score *= 1F + (TV_StaticSettings.InitialConfiguration.SpectatorBonusPercentage / 100.0F);
                }
            }

            // The clamp comes last, so slow play can bring a score down to zero but never below
            // it.
            the_score = the_score < 0F ? 0F : the_score;
            EnumTV_LevelStars starsWinned = EnumTV_LevelStars.None;

            // The maximum assumes every answered question was right and no time was spent. For the
            // example, 6 × 100 + 60 × 10 = 1200, so 800 is about 66.7 percent.
            float totalScorePossibleInGame = (corrects + incorrects) * configuration.ScoreByCorrectAnswer + (this.mTotalTimeToPlay * configuration.ScoreBySecond);
            float result_operation = (the_score / totalScorePossibleInGame) * 100F;

            // The thresholds are checked from three stars down, so 66.7 percent against the
            // offline 30/55/85 gives TwoStars. With no answers and no time, 0/0 is NaN, every
            // comparison fails and the result is None.
            if (result_operation >= configuration.Star_3_percentage)
            {
                starsWinned = EnumTV_LevelStars.ThreeStars;
            }
            else if (result_operation >= configuration.Star_2_percentage)
            {
                starsWinned = EnumTV_LevelStars.TwoStars;
            }
            else if (result_operation >= configuration.Star_1_percentage)
            {
                starsWinned = EnumTV_LevelStars.OneStar;
            }
            else
            {
                starsWinned = EnumTV_LevelStars.None;
            }


            float old_total_score = 0F;


            // The recorded level comes from the question group's DifficultyGroup, cast through
            // byte, while the scorecard and report texts use mLevel.
            EnumTV_GameLevel level = (EnumTV_GameLevel)(byte)minigame.FlowController.QuestionGroupData.DifficultyGroup;
            // Kept in fields so the spectator path can add the score history row after
            // confirmation.
            this.mCurrentGama = this.mSheetName_Spectrum;
            this.mCurrentLevel = level;
            this.mCurrentScoreGained = (int)the_score;
            this.mCurrentStarsWinned = starsWinned;

            if (!TV_StaticSettings.IsPlayingOffline)
            {
                switch (TV_StaticSettings.LoginCharacter)
                {
                    case EnumTV_LoginCharacter.Doctor: {
                        // A doctor's result is recorded immediately, before the total below is
                        // computed.
                        TV_Database.Instance.GameData.AddOrUpdateLevel(this.mSheetName_Spectrum, corrects, incorrects, timeSpent, (int)the_score, level, starsWinned);
                        this.AddToScoreHistory(this.mCurrentGama, this.mCurrentLevel, this.mCurrentScoreGained, this.mCurrentStarsWinned);

                        // Get data
                        string dataStringStream = string.Empty;
                        int dataByteSize = -1;
                        string g1 = string.Empty; string g2 = string.Empty;
                        string g3 = string.Empty; string g4 = string.Empty;
                        string g5 = string.Empty; string g6 = string.Empty;
                        string g7 = string.Empty; string g8 = string.Empty;

                        TV_Database.Instance.GameData.GetDataStreamInString_AWS(mSheetName_Spectrum, out dataStringStream, out dataByteSize, out g1, out g2, out g3, out g4, out g5, out g6, out g7);

                        // Calculate total score of game
                        old_total_score = TV_Database.Instance.GameData.Calculate_TotalScoreOfGame();

                        // The total comes from Calculate_TotalScoreOfGame, called after the level
                        // was recorded, and is truncated to int for display.
                        this.ShowScorecard(this.mLevel, (int)the_score, (int)old_total_score, starsWinned, this.mSheetName_Spectrum);

                        // The save's answer (OnSaveGameData) asks for the top ten, so the ranking
                        // includes this result; the scorecard is shown first to take it.
                        this.SaveProgressToDatabase((int)old_total_score, TV_Database.Instance.GameData.GetDataStreamInString(this.mSheetName_Spectrum));

                        // Analytics email content
                        string subject = "[Mensaje Automático] Estadística del Doctor: " + TV_StaticSettings.UserData.Name + " " + TV_StaticSettings.UserData.LastName + " en el Nivel: " + ((EnumTV_GameLevel)(byte)this.mLevel).ToString() + " en la Gama: " + this.mSheetName_Spectrum.ToString();
                        // The same HTML report as the spectator path, without the spectator
                        // section.
                        string message = string.Empty;
                        message += "<b>Este es un mensaje auto-generado por la aplicación de Dr.Game para reportar un nivel jugado generado el: " + System.DateTime.Now.ToString("s") + ".</b><br><br>";
                        message += "<b>Datos del Jugador</b><br>";
                        message += "Usuario del Doctor: " + TV_StaticSettings.UserData.UserName + "<br>";
                        message += "Nombre del Doctor:  " + TV_StaticSettings.UserData.Name + " " + TV_StaticSettings.UserData.LastName + "<br><br>";

                        message += "<b>Estadistica del nivel jugado</b><br>";
                        message += "Nivel Jugado:               " + ((EnumTV_GameLevel)(byte)this.mLevel).ToString() + "<br>";
                        message += "Gama Jugada:                " + this.mSheetName_Spectrum.ToString() + "<br>";
                        message += "Puntaje ganado en el nivel: " + ((int)the_score) + "<br>";
                        message += "Puntaje acumulado:          " + ((int)old_total_score) + "<br>";
                        message += "Estrellas ganadas:          " + starsWinned.ToString() + "<br>";
                        message += "Respuestas correctas:       " + corrects.ToString() + "<br>";
                        message += "Respuestas incorrectas:     " + incorrects.ToString() + "<br>";
                        message += "Tiempo jugado en segundos:  " + timeSpent.ToString() + "<br>";

                        // The recipients are the configured analytics addresses plus each user
                        // address longer than two characters.
                        List<string> toSendList = configuration.AnalyticEmails.ToList<string>();

                        if (TV_StaticSettings.UserData.Email_1.Length > 2)
                        {
                            toSendList.Add(TV_StaticSettings.UserData.Email_1);
                        }

                        if (TV_StaticSettings.UserData.Email_2.Length > 2)
                        {
                            toSendList.Add(TV_StaticSettings.UserData.Email_2);
                        }

                        if (TV_StaticSettings.UserData.Email_3.Length > 2)
                        {
                            toSendList.Add(TV_StaticSettings.UserData.Email_3);
                        }

                        if (TV_StaticSettings.UserData.Email_4.Length > 2)
                        {
                            toSendList.Add(TV_StaticSettings.UserData.Email_4);
                        }

                        // The save above only starts a request, so the report is sent without
                        // waiting for the save's result.
                        NCommon.SendEmailToGmail("game.reports@mail.example", "YOUR_EMAIL_PASSWORD", subject, message, toSendList.ToArray());

                        break;
                    }

                    case EnumTV_LoginCharacter.Spectator: {
                        // Nothing is saved yet; OnConfirmationProcess holds the result until the
                        // spectator code is accepted.
                        this.OnConfirmationProcess(level, corrects, incorrects, timeSpent, (int)the_score, starsWinned, this.mSheetName_Spectrum);
                        break;
                    }
                }
            }
            else
            {
                // Offline, only the scorecard is shown, with an accumulated total of 0; nothing is
                // saved, reported or ranked.
                this.ShowScorecard(this.mLevel, (int)the_score, (int)old_total_score, starsWinned, this.mSheetName_Spectrum);
            }

        }

        /// <summary>
        /// Turns the three enums into fixed numbers and inserts a score history row for the
        /// signed-in doctor id. Values not listed map to 0; for example, TwoStars on level Three
        /// gives star 2 and level 3.
        /// </summary>
        private void AddToScoreHistory(EnumTV_Spectrum mSheetName_Spectrum, EnumTV_GameLevel game_level, int score, EnumTV_LevelStars stars_winned)
        {
            int spectrum_int = 0;
            switch (mSheetName_Spectrum)
            {
                case EnumTV_Spectrum.Sensibio: spectrum_int = 1; break;
                case EnumTV_Spectrum.AtoDerm: spectrum_int = 2; break;
                case EnumTV_Spectrum.PhotoDerm: spectrum_int = 3; break;
                case EnumTV_Spectrum.Cicabio: spectrum_int = 4; break;
                case EnumTV_Spectrum.Sebium: spectrum_int = 5; break;
                case EnumTV_Spectrum.Node: spectrum_int = 6; break;
                case EnumTV_Spectrum.WhiteObjective: spectrum_int = 7; break;
                case EnumTV_Spectrum.Hydrabio: spectrum_int = 8; break;
            }

            int gameLevelType_int = 0;
            switch (game_level)
            {
                case EnumTV_GameLevel.One: gameLevelType_int = 1; break;
                case EnumTV_GameLevel.Two: gameLevelType_int = 2; break;
                case EnumTV_GameLevel.Three: gameLevelType_int = 3; break;
                case EnumTV_GameLevel.Four: gameLevelType_int = 4; break;
                case EnumTV_GameLevel.Five: gameLevelType_int = 5; break;
            }

            int star_int = 0;
            switch (stars_winned)
            {
                case EnumTV_LevelStars.None: break;
                case EnumTV_LevelStars.OneStar: star_int = 1; break;
                case EnumTV_LevelStars.TwoStars: star_int = 2; break;
                case EnumTV_LevelStars.ThreeStars: star_int = 3; break;
            }

            TV_Database.Instance.DB_InsertToScoreHistory(TV_StaticSettings.UserData.IdDoctor,
                                                         spectrum_int,
                                                         gameLevelType_int,
                                                         score,
                                                         star_int);
        }


        /// <summary>
        /// Writes the total and the data string into the spectrum's column, taken from
        /// GetColNameDatabaseFromSpectrum, for the signed-in user; OnSaveGameData receives the
        /// outcome.
        /// </summary>
        private void SaveProgressToDatabase(int total_score, string hexData)
        {
            string columnName = GetColNameDatabaseFromSpectrum(this.mSheetName_Spectrum);
            TV_Database.Instance.DB_SaveGameData("usuario", TV_StaticSettings.UserName_SignedIn, columnName, total_score, hexData, this.OnSaveGameData);
        }

        private void SaveProgressToDatabase_AWS(string userName,
                                                int spectrumType,
                                                string gameLevelType_batched,
                                                string score_batched,
                                                string goodAnwsers_batched,
                                                string badAnswers_batched,
                                                string timePlayed_batched,
                                                string levelStarsType_batched,
                                                string processedDate_batched)
        {
            Debug.Log("SaveProgressToDatabase_AWS");
        }

        /// <summary>
        /// Offline status requests the ranking at once. Otherwise it waits 2 s, so the ranking can
        /// include the saved result.
        /// </summary>
        private void OnSaveGameData(bool result)
        {
            WrapperReference.Log("DB_SaveGameData was success: " + result);
            // The ranking is requested whether or not the save succeeded; the result is only
            // logged.
            if (TV_StaticSettings.ConnectionStatus == EnumTV_ConnectionStatus.Persistence)
            {
                (TV_Database.Instance).DB_GetHighscore("doctores", "usuario", TV_StaticSettings.UserData.UserCategory, TV_StaticSettings.CurrentCountry.GetId(), this.OnGetHighscore);
            }
            else
            {
                WrapperReference.CreateCallbackTimer(2000, () =>
                {
                    (TV_Database.Instance).DB_GetHighscore("doctores", "usuario", TV_StaticSettings.UserData.UserCategory, TV_StaticSettings.CurrentCountry.GetId(), this.OnGetHighscore);
                });
            }
        }

        /// <summary>
        /// On failure, the ranking rows keep whatever they were showing.
        /// </summary>
        private void OnGetHighscore(bool result, dtTV_DBUserScore[] scores)
        {
            if (result)
                this.UpdateRanking(scores);
        }

        /// <summary>
        /// The scorecard handles each release event first, then the trivia component.
        /// </summary>
        private void OnTouchCollider(EnumNSceneFunctionalities funcEvent, dtNSceneArguments arg)
        {
            this.OnTouchCollider_Scorecard(funcEvent, arg);
            this.mTriviaComponent.OnTouchCollider(funcEvent, arg);
        }

        /// <summary>
        /// Draws a fresh sub-group and random subset from the untouched original group, as the
        /// first load does.
        /// </summary>
        private void RestartGame()
        {
            this.mTemporalQG = this.mOriginalQG.Clone();
            this.mTemporalQG.ChooseRandomlySubGroup();
            if (!TV_StaticSettings.IsPlayingOffline)
            {
                this.mTemporalQG.ChooseRandomly(TV_StaticSettings.InitialConfiguration.QuestionsByLevel);
            }
            else
            {
                this.mTemporalQG.ChooseRandomly(6);
            }

            // The total time is summed again over the new questions.
            this.mTotalTimeToPlay = 0F;
            for (int i = 0; i < mTemporalQG.Questions.Count; i++)
            {
                mTotalTimeToPlay += mTemporalQG.Questions[i].TimeToAnswer;
            }
            // The engine is reset before the new group is handed to it.
            this.mTriviaComponent.Reset();
            this.mTriviaComponent.StartTrivia(ref this.mTemporalQG);


            // Starts the disappear animation only if the card is standing.
            this.HideScorecard();
        }
        //-------------------------------------------------------
        // Public Methods
        //-------------------------------------------------------
        public void Update(float dt)
        {
            // Runs every frame: the HUD slide, the scorecard and confirmation updates, then the
            // timer bar.
            if (this.mDoTransition)
            {
                this.mTransition_TimeAccum += dt * 3F;
                // The clamp makes the lerp end exactly at y = 0, so the transition stops.
                this.mTransition_TimeAccum = this.mTransition_TimeAccum > 1F ? 1F : this.mTransition_TimeAccum;

                Vector3 position = this.mGOP_HudMaster.transform.localPosition;
                position.y = NMath.Lerp(1F, 0F, this.mTransition_TimeAccum);
                this.mGOP_HudMaster.transform.localPosition = position;


                if (this.mTransition_TimeAccum >= 1F)
                {
                    this.mDoTransition = false;
                }
            }


            this.Update_Scorecard(dt);
            this.Update_Configuration(dt);


            // Only the InGame flow changes the timer mask; in other flows it keeps its last scale.
            EnumTV_MinigameFlow flow = mTriviaComponent.Engine.MinigameController.CurrentFlow;
            switch (flow)
            {
                case EnumTV_MinigameFlow.InGame:
                    {
                        if (!mTriviaComponent.Engine.MinigameController.IsDisableTimer)
                        {
                            // The fraction of the question's time that is left; for example, 3 s
                            // spent out of 10 gives 0.7, and the value is clamped at 0 once time
                            // runs out.
                            float scale = 1F - (mTriviaComponent.Engine.MinigameController.TimeSpentPlayingIndividualGame / mTriviaComponent.Engine.MinigameController.TotalTimeIndividualGame);
                            scale = scale <= 0F ? 0F : scale;
                            Vector3 color_scale = this.mGO_TimerMask.transform.localScale;
                            color_scale.x = scale;
                            this.mGO_TimerMask.transform.localScale = color_scale;
                        }
                        else
                        {
                            // With the timer disabled, the bar stays full.
                            this.mGO_TimerMask.transform.localScale = Vector3.one;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Both release methods are empty, and no listeners are removed.
        /// </summary>
        public void Free()
        {
            Free_Scorecard();
            Free_Configuration();
        }

        /// <summary>
        /// The inverse of ParseSpectrumEnumToSheetName: "gama_12" → substring from 5 → "12" → enum
        /// value 12. A column name such as "gama_12_data" gives 12 too. Names without a numeric
        /// suffix throw.
        /// </summary>
        public static EnumTV_Spectrum ParseSpectrumSheetNameToEnum(string sheetName)
        {
            return (EnumTV_Spectrum)int.Parse(sheetName.Substring(5).Split('_')[0]);
        }

        public static string ParseSpectrumEnumToSheetName(EnumTV_Spectrum spectrum)
        {
            // For example, spectrum value 3 gives "gama_3".
            return "gama_" + ((int)spectrum).ToString();
        }

        /// <summary>
        /// A fixed table of twelve column names; any value outside it returns an empty string,
        /// which SaveProgressToDatabase passes on as the column.
        /// </summary>
        public static string GetColNameDatabaseFromSpectrum(EnumTV_Spectrum spectrum)
        {
            string columnName = string.Empty;
            switch (spectrum)
            {
                case EnumTV_Spectrum.Sensibio: columnName = "gama_1_data"; break;
                case EnumTV_Spectrum.AtoDerm: columnName = "gama_2_data"; break;
                case EnumTV_Spectrum.PhotoDerm: columnName = "gama_3_data"; break;
                case EnumTV_Spectrum.Cicabio: columnName = "gama_4_data"; break;
                case EnumTV_Spectrum.Sebium: columnName = "gama_5_data"; break;
                case EnumTV_Spectrum.Node: columnName = "gama_6_data"; break;
                case EnumTV_Spectrum.WhiteObjective: columnName = "gama_7_data"; break;
                case EnumTV_Spectrum.Hydrabio: columnName = "gama_8_data"; break;
                case EnumTV_Spectrum.Nine: columnName = "gama_9_data"; break;
                case EnumTV_Spectrum.Ten: columnName = "gama_10_data"; break;
                case EnumTV_Spectrum.Eleven: columnName = "gama_11_data"; break;
                case EnumTV_Spectrum.Twelve: columnName = "gama_12_data"; break;
            }

            return columnName;
        }
    }
}
