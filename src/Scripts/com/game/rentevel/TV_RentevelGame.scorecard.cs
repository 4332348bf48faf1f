/*
 * Shows the end-of-level scorecard with its stars and a scrollable top-ten ranking, and handles
 * its Home and Retry buttons. InitializeScorecard finds the popup, star and ranking objects and
 * hides them. ShowScorecard fills the texts, schedules the star animations and plays the show
 * animation, and OnAnimationEvent moves show to stand and disappear to hide. UpdateRanking
 * receives the server scores and fills the rows only while the card is showing or standing,
 * setting the scroll limit as it goes. Update_Partial then runs a touch state machine that drags
 * the rows sideways within that limit, and the buttons are ignored during a drag or shortly after
 * a press.
 */
using System;
using UnityEngine;
using Scripts.com.game.rentevel.data;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
using Scripts.com.game.trivia_engine.configuration;
using Scripts.com.game.rentevel;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.dravazo.framewok.components.animation;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
using Assets.Scripts.com.dravazo.framework.core.input.touch;
using Assets.Scripts.com.game.scenes;
using Assets.Scripts.com.dravazo.framewok.core.math;
using Scripts.com.game.rentevel.database.game_data;

namespace Scripts.com.game.rentevel
{
    public partial class TV_RentevelGame
    {
        //----------------------------------
        // Variables
        //----------------------------------
        // Global references
        private GameObject mGO_MainScorecardPopup;
        /// <summary>
        /// The popup child that holds the texts, stars and buttons.
        /// </summary>
        private GameObject mGOP_Scorecard;
        /// <summary>
        /// The parent of the ranking rows GO_TR_Title_1 to GO_TR_Title_10; scrolling drags this
        /// object sideways.
        /// </summary>
        private GameObject mGO_Ranking;
        /// <summary>
        /// Each star has its own controller, and ShowScorecard starts them one after another.
        /// </summary>
        private NAnimationController mAC_Star_1;
        private NAnimationController mAC_Star_2;
        private NAnimationController mAC_Star_3;
        /// <summary>
        /// The scorecard animation; its current state (hide, show, stand or disappear) gates
        /// UpdateRanking and HideScorecard.
        /// </summary>
        private NAnimationController mAC_Scorecard;
        
        // Local references
        private bool mDisableScorecard;

        // Ranking scrolling
        private bool canScroll;
        /// <summary>
        /// The touch state of the ranking drag, advanced by scrollMovement each frame while
        /// canScroll is true.
        /// </summary>
        private NEnum_ScrollablePopUpStatus mScrollableStatus;
        /// <summary>
        /// The touch position and content x captured when a drag starts; all movement is measured
        /// from them.
        /// </summary>
        private Vector2 firstTouchPosition;
        private float initialXContentPosition;
        /// <summary>
        /// Shows the ranking; it is off until a ranking arrives and off again after Home or Retry.
        /// </summary>
        private GameObject rankingCamera;
        /// <summary>
        /// The lowest x the ranking may scroll to; it starts at 8.04 and drops by 2.68 for each row
        /// shown.
        /// </summary>
        private float rankingContentLimitX;
        /// <summary>
        /// A marker placed under the signed-in user's row when that user appears in the ranking.
        /// </summary>
        private GameObject Yo;
        

        //----------------------------------
        // Methods
        //----------------------------------
        private void InitializeScorecard()
        {
            this.mDisableScorecard = false;
            this.mGO_Ranking = GameObject.Find("GO_Ranking");

            this.mGO_MainScorecardPopup = GameObject.Find("GO_ScorecardPopup");
            this.mGOP_Scorecard = NUnityUtils.GetChildFromNestedParents(this.mGO_MainScorecardPopup, "GOP_Scorecard");

            GameObject go_stars = NUnityUtils.GetChildFromParent(this.mGOP_Scorecard, "GO_Stars");
            this.mAC_Star_1 = NUnityUtils.GetChildFromParent(go_stars, "parent_star_1").GetComponent<NAnimationController>();
            this.mAC_Star_2 = NUnityUtils.GetChildFromParent(go_stars, "parent_star_2").GetComponent<NAnimationController>();
            this.mAC_Star_3 = NUnityUtils.GetChildFromParent(go_stars, "parent_star_3").GetComponent<NAnimationController>();
            // All stars start hidden, and ShowScorecard shows only as many as were won.
            this.mAC_Star_1.GotoState("anim_stars_hide");
            this.mAC_Star_2.GotoState("anim_stars_hide");
            this.mAC_Star_3.GotoState("anim_stars_hide");

            // Each star moves from showing to stand when its animation ends.
            this.mAC_Star_1.AddEventListener(NEnumAnimationState.OnAnimationEnd, delegate(NEnumAnimationState state, string animation)
            {
                if (animation == "anim_stars_showing")
                {
                    this.mAC_Star_1.GotoState("anim_stars_stand");
                }
            });
            this.mAC_Star_2.AddEventListener(NEnumAnimationState.OnAnimationEnd, delegate(NEnumAnimationState state, string animation)
            {
                if (animation == "anim_stars_showing")
                {
                    this.mAC_Star_2.GotoState("anim_stars_stand");
                }
            });
            this.mAC_Star_3.AddEventListener(NEnumAnimationState.OnAnimationEnd, delegate(NEnumAnimationState state, string animation)
            {
                if (animation == "anim_stars_showing")
                {
                    this.mAC_Star_3.GotoState("anim_stars_stand");
                }
            });

            this.mAC_Scorecard = NUnityUtils.GetChildFromNestedParents(this.mGO_MainScorecardPopup, "PFab_ScorecardPopup").GetComponent<NAnimationController>();
            this.mAC_Scorecard.GotoState("anim_scorecard_hide");
            
            // OnAnimationEvent moves show to stand and resets the card and stars on disappear.
            this.mAC_Scorecard.AddEventListener(NEnumAnimationState.OnAnimationEnd, this.OnAnimationEvent);

            // Scroll and ranking state are set up last, after mGO_Ranking has been found above.
            this.Init_Partial();
        }

        private void OnAnimationEvent(NEnumAnimationState state, string animation)
        {
            switch (animation)
            {
                case "anim_scorecard_show": this.mAC_Scorecard.GotoState("anim_scorecard_stand"); break;
                case "anim_scorecard_disappear":
                    {
                        // The stars are hidden together with the card, so the next ShowScorecard
                        // starts from none.
                        this.mAC_Scorecard.GotoState("anim_scorecard_hide");
                        this.mAC_Star_1.GotoState("anim_stars_hide");
                        this.mAC_Star_2.GotoState("anim_stars_hide");
                        this.mAC_Star_3.GotoState("anim_stars_hide");


                        break;
                    }
            }
        }

        private void StartGame_Scorecard()
        {
        }

        /// <summary>
        /// The ranking arrives from the highscore request made after a save. It is applied only
        /// while the card is showing or standing; otherwise it is dropped.
        /// </summary>
        private void UpdateRanking(dtTV_DBUserScore[] scores)
        {
            if (this.mAC_Scorecard.CurrentState == "anim_scorecard_stand" || this.mAC_Scorecard.CurrentState == "anim_scorecard_show")
            {
                if (this.mAC_Scorecard.CurrentState == "anim_scorecard_show")
                {
                    this.mAC_Scorecard.GotoState("anim_scorecard_show");
                }

                string userName = TV_StaticSettings.UserData.UserName;
                int currentUser_index = -1;
                // Finds the signed-in user's index by user name; it stays -1 if the user is not
                // among the scores.
                for (int i = 0; i < scores.Length; i++)
                {
                    dtTV_DBUserScore userScore = scores[i];
                    if (userScore.UserName == userName)
                    {
                        currentUser_index = i;
                        break;
                    }
                }

                this.UpdateRanking_Partial(currentUser_index, scores);
            }
        }

        /// <summary>
        /// Fills row component_index (1 to 10) with the score at user_ranking_index. An index
        /// outside the array leaves a default entry, and its empty user name hides the row.
        /// </summary>
        private void SetRanking_User(int user_ranking_index, int component_index, dtTV_DBUserScore[] scores)
        {
            // Get reference useful things
            GameObject go_ranking_component = NUnityUtils.GetChildFromParent(mGO_Ranking, "GO_TR_Title_" + component_index);
            dtTV_DBUserScore ranking_component;
            ranking_component = new dtTV_DBUserScore();
            if (user_ranking_index >= 0 && scores.Length > 0 && user_ranking_index < scores.Length)
            {
                ranking_component = scores[user_ranking_index];
            }

            if (string.IsNullOrEmpty(ranking_component.UserName))
            {
                go_ranking_component.SetActive(false);
            }
            else
            {
                // A row hidden by an earlier, shorter ranking shows again.
                go_ranking_component.SetActive(true);
                // The rank label is the one-based position followed by º; for example, index 0
                // gives 1º.
                go_ranking_component.GetComponent<TextMesh>().text = (user_ranking_index + 1).ToString() + "º";
                // The loading indicator is hidden once a row is filled; Retry shows it again on
                // rows 1 to 3.
                NUnityUtils.GetChildFromParent(go_ranking_component, "loader").SetActive(false);

                NUnityUtils.GetChildFromParent(go_ranking_component, "text_score").GetComponent<TextMesh>().text = ranking_component.Score.ToString();

                TextMesh tm_playerName = NUnityUtils.GetChildFromParent(go_ranking_component, "text_name").GetComponent<TextMesh>();

                string sex = string.Empty;
                // The title comes from the sex field: "m" gives "Dr. ", "f" gives "Dra. ", and any
                // other value gives no title.
                if (ranking_component.Sex == "m")
                {
                    sex = "Dr. ";
                }
                if (ranking_component.Sex == "f")
                {
                    sex = "Dra. ";
                }
                // The name is wrapped to a width of 2.5 units.
                tm_playerName.text = NUnityUtils.WrapTextfield(tm_playerName, sex + ranking_component.Name + " " + ranking_component.LastName, 2.5F);
                // Each row shown lowers the scroll limit by one row width of 2.68.
                this.rankingContentLimitX -= 2.68f;

                if (ranking_component.UserName == TV_StaticSettings.UserData.UserName)
                {
                    Yo.SetActive(true);
                    // Rows are 2.68 apart, so index 0 puts the marker at x = -2.68 and index 3
                    // puts it at 5.36.
                    Yo.transform.localPosition = new Vector3((user_ranking_index * 2.68f) - 2.68f, -2.2f, -1F);
                }
            }
        }

        /// <summary>
        /// Fills the card and plays its show animation; the stars are scheduled on timers that fire
        /// after this call returns.
        /// </summary>
        private void ShowScorecard(int level, int score, int total_score, EnumTV_LevelStars stars, EnumTV_Spectrum spectrum)
        {
            mSoundManager.PlaySound("sounds/ventana_in_" + NMath.RandomClamp(1, 2));

            if (!TV_StaticSettings.CampaignIsActive)
            {
                // Hidden when no campaign is active; nothing here shows it again.
                NUnityUtils.GetChildFromNestedParents(mGOP_Scorecard, "spScore_CampaignMultiplier").SetActive(false);
            }

            
            GameObject goSCTexts = NUnityUtils.GetChildFromParent(mGOP_Scorecard, "GO_Texts");

           

            TextMesh tm_levelTitle = NUnityUtils.GetChildFromParent(goSCTexts, "GO_Text_Level_Title").GetComponent<TextMesh>();
            tm_levelTitle.text = level.ToString();

            NUnityUtils.GetChildFromParent(goSCTexts, "GO_Text_Score_Value").GetComponent<TextMesh>().text = score.ToString();
            NUnityUtils.GetChildFromParent(goSCTexts, "GO_Text_Accum_Score_Value").GetComponent<TextMesh>().text = total_score.ToString();

            
            // The level title takes the spectrum's colour; a spectrum not listed keeps the current
            // colour.
            switch (spectrum)
            {
                case EnumTV_Spectrum.Sensibio: tm_levelTitle.color = NScene_Metamap.Sensibio_Color; break;
                case EnumTV_Spectrum.AtoDerm: tm_levelTitle.color = NScene_Metamap.Atoderm_Color; break;
                case EnumTV_Spectrum.Cicabio: tm_levelTitle.color = NScene_Metamap.Cicabio_Color; break;
                case EnumTV_Spectrum.Node: tm_levelTitle.color = NScene_Metamap.Node_Color; break;
                case EnumTV_Spectrum.PhotoDerm: tm_levelTitle.color = NScene_Metamap.Photoderm_Color; break;
                case EnumTV_Spectrum.Sebium: tm_levelTitle.color = NScene_Metamap.Sebium_Color; break;
                case EnumTV_Spectrum.WhiteObjective: tm_levelTitle.color = NScene_Metamap.WhiteObjective_Color; break;
                case EnumTV_Spectrum.Hydrabio: tm_levelTitle.color = NScene_Metamap.Hydrabio_Color; break;
            }

            // The stars appear at 950, 1550 and 2150 ms, 600 ms apart, each with its own sound;
            // None schedules nothing.
            switch (stars)
            {
                case EnumTV_LevelStars.ThreeStars:
                    {
                        WrapperReference.CreateCallbackTimer(950, () =>
                        {
                            this.mAC_Star_1.GotoState("anim_stars_showing");
                            mSoundManager.PlaySound("sounds/score_1", false, 1F, true);
                        });
                        WrapperReference.CreateCallbackTimer(1550, () =>
                        {
                            this.mAC_Star_2.GotoState("anim_stars_showing");
                            mSoundManager.PlaySound("sounds/score_2", false, 1F, true);
                        });
                        WrapperReference.CreateCallbackTimer(2150, () =>
                        {
                            this.mAC_Star_3.GotoState("anim_stars_showing");
                            mSoundManager.PlaySound("sounds/score_3", false, 1F, true);
                        });

                        break;
                    }

                case EnumTV_LevelStars.TwoStars:
                    {
                        WrapperReference.CreateCallbackTimer(950, () =>
                        {
                            this.mAC_Star_1.GotoState("anim_stars_showing");
                            mSoundManager.PlaySound("sounds/score_1", false, 1F, true);
                        });
                        WrapperReference.CreateCallbackTimer(1550, () =>
                        {
                            this.mAC_Star_2.GotoState("anim_stars_showing");
                            mSoundManager.PlaySound("sounds/score_2", false, 1F, true);
                        });

                        break;
                    }

                case EnumTV_LevelStars.OneStar:
                    {
                        WrapperReference.CreateCallbackTimer(950, () =>
                        {
                            this.mAC_Star_1.GotoState("anim_stars_showing");
                            mSoundManager.PlaySound("sounds/score_1", false, 1F, true);
                        });
                        break;
                    }
            }
            

            // Played last; OnAnimationEvent moves the card to stand when this animation ends.
            this.mAC_Scorecard.GotoState("anim_scorecard_show");
        }

        /// <summary>
        /// Acts only from stand; while the show animation is still playing, the call does nothing.
        /// </summary>
        internal void HideScorecard()
        {
            if (this.mAC_Scorecard.CurrentState == "anim_scorecard_stand")
            {
                this.mAC_Scorecard.GotoState("anim_scorecard_disappear");
            }
        }

        /// <summary>
        /// Handles the card's Home and Retry buttons for every release touch.
        /// </summary>
        private void OnTouchCollider_Scorecard(EnumNSceneFunctionalities funcEvent, dtNSceneArguments arg)
        {
            // After a button press, the card ignores touches until the timer below clears this
            // flag.
            if (mDisableScorecard)
            {
                return;
            }

            // A drag over the ranking must not count as a button press.
            if (mScrollableStatus == NEnum_ScrollablePopUpStatus.Scrolling)
            {
                return;
            }

            switch (arg.Parameter.name)
            {
                case "spScore_Button_Home":
                    {
                        // Leaves for level select and blocks the card's touches for 25000 ms.
                        this.mTriviaComponent.TransitionToLevelSelect();
                        mDisableScorecard = true;

                        WrapperReference.CreateCallbackTimer(25000, () =>
                        {
                            mDisableScorecard = false;
                        });

                        mSoundManager.PlaySound("sounds/ventana_out", false, 0.5f, true);
                        rankingCamera.SetActive(false);
                        break;
                    }

                case "spScore_Button_Retry":
                    {
                        // The new play starts before the card hides, and the card's touches are
                        // blocked for 2500 ms.
                        this.RestartGame();
                        mSoundManager.PlaySound("sounds/ventana_out", false, 0.5f, true);
                        mDisableScorecard = true;

                        WrapperReference.CreateCallbackTimer(2500, () =>
                        {
                            // When the block ends, rows 1 to 3 are emptied and show their loaders
                            // until a new ranking fills them.
                            mDisableScorecard = false;

                            GameObject go_ranking_component_1 = NUnityUtils.GetChildFromParent(mGO_Ranking, "GO_TR_Title_1");
                            go_ranking_component_1.GetComponent<TextMesh>().text = string.Empty;
                            NUnityUtils.GetChildFromParent(go_ranking_component_1, "text_score").GetComponent<TextMesh>().text = string.Empty;
                            NUnityUtils.GetChildFromParent(go_ranking_component_1, "text_name").GetComponent<TextMesh>().text = string.Empty;
                            NUnityUtils.GetChildFromParent(go_ranking_component_1, "loader").SetActive(true);

                            GameObject go_ranking_component_2 = NUnityUtils.GetChildFromParent(mGO_Ranking, "GO_TR_Title_2");
                            go_ranking_component_2.GetComponent<TextMesh>().text = string.Empty;
                            NUnityUtils.GetChildFromParent(go_ranking_component_2, "text_score").GetComponent<TextMesh>().text = string.Empty;
                            NUnityUtils.GetChildFromParent(go_ranking_component_2, "text_name").GetComponent<TextMesh>().text = string.Empty;
                            NUnityUtils.GetChildFromParent(go_ranking_component_2, "loader").SetActive(true);

                            GameObject go_ranking_component_3 = NUnityUtils.GetChildFromParent(mGO_Ranking, "GO_TR_Title_3");
                            go_ranking_component_3.GetComponent<TextMesh>().text = string.Empty;
                            NUnityUtils.GetChildFromParent(go_ranking_component_3, "text_score").GetComponent<TextMesh>().text = string.Empty;
                            NUnityUtils.GetChildFromParent(go_ranking_component_3, "text_name").GetComponent<TextMesh>().text = string.Empty;
                            NUnityUtils.GetChildFromParent(go_ranking_component_3, "loader").SetActive(true);
                        });

                        // The ranking camera stays hidden until UpdateRanking_Partial turns it on
                        // again.
                        rankingCamera.SetActive(false);
                        break;
                    }
            }
        }

        /// <summary>
        /// Called every frame from Update.
        /// </summary>
        public void Update_Scorecard(float dt)
        {
            this.Update_Partial();
        }

        public void Free_Scorecard()
        {
        }

        /// <summary>
        /// Resets the scroll state, finds the ranking camera and the marker object by name and
        /// hides both; the scroll limit starts at 8.04.
        /// </summary>
        public void Init_Partial()
        {
            this.canScroll = false;
            this.mScrollableStatus = NEnum_ScrollablePopUpStatus.None;
            this.rankingCamera = GameObject.Find("RankingCamera");
            this.Yo = GameObject.Find("Yo");
            this.rankingCamera.SetActive(false);
            this.Yo.SetActive(false);
            this.rankingContentLimitX = 8.04f;

            // Offline there is no ranking: the top-ten heading and cup are hidden, the container
            // is set to unit scale, and the texts, stars and buttons move 2 units down.
            if (TV_StaticSettings.IsPlayingOffline)
            {
                GameObject go_top10 = GameObject.Find("GO_Text_Top_10");
                GameObject go_top10_cup = GameObject.Find("Top10Cup");
                GameObject go_container = GameObject.Find("spScore_Container");
                GameObject go_texts = GameObject.Find("GO_Texts");
                GameObject go_stars = GameObject.Find("GO_Stars");
                GameObject go_interaction = GameObject.Find("GO_Interaction");

                go_top10.SetActive(false);
                go_top10_cup.SetActive(false);
                go_container.transform.localScale = new Vector3(1F, 1F, 1F);
                go_texts.transform.localPosition = new Vector3(go_texts.transform.localPosition.x, go_texts.transform.localPosition.y - 2F, go_texts.transform.localPosition.z);
                go_stars.transform.localPosition = new Vector3(go_stars.transform.localPosition.x, go_stars.transform.localPosition.y - 2F, go_stars.transform.localPosition.z);
                go_interaction.transform.localPosition = new Vector3(go_interaction.transform.localPosition.x, go_interaction.transform.localPosition.y - 2F, go_interaction.transform.localPosition.z);

                this.mGO_Ranking.SetActive(false);
            }
        }

        /// <summary>
        /// Lays out a fresh ranking: ten rows, the user's score, whether scrolling is allowed, and
        /// the camera.
        /// </summary>
        private void UpdateRanking_Partial(int currentUser_index, dtTV_DBUserScore[] scores)
        {
            // Each ranking counts its rows from the starting limit again, as Init_Partial sets it.
            this.rankingContentLimitX = 8.04f;
            // Scrolling stays off until the rows are laid out.
            this.canScroll = false;

            if (currentUser_index == 0)
            {
                // An extra sound plays when the user is in first place.
                this.mSoundManager.PlaySound("sounds/congratulations_first_place");
            }

            // Always ten rows; rows past the number of scores hide themselves in SetRanking_User.
            for (int i = 0; i < 10; i++)
            {
                this.SetRanking_User(i, (i + 1), scores);
            }

            if (currentUser_index >= 0 && currentUser_index < scores.Length)
            {
                // The accumulated score label is replaced with the server's value for the user.
                GameObject.Find("GO_Text_Accum_Score_Value").GetComponent<TextMesh>().text = scores[currentUser_index].Score.ToString();
            }

            // With more than three scores the content can move: four rows give a limit of 8.04 − 4
            // × 2.68 = −2.68, while three rows give about 0.
            if (scores.Length>3)
            {
                this.canScroll = true;
            }

            this.rankingCamera.SetActive(true);
        }

        /// <summary>
        /// Runs only while a ranking with more than three entries is shown.
        /// </summary>
        private void Update_Partial()
        {
            if (!this.canScroll)
            {
                return;
            }
            this.scrollMovement(this.mGO_Ranking);
            // The clamp runs right after the move in the same frame, so no frame shows the content
            // out of range.
            this.rankingContentLimits(this.rankingContentLimitX);
        }

        /// <summary>
        /// Keeps the content's x between rankingContentLimitX and 0.
        /// </summary>
        private void rankingContentLimits(float LimitX)
        {
            if (this.mGO_Ranking.transform.localPosition.x > 0)
            {
                this.mGO_Ranking.transform.localPosition = new Vector3(0f, this.mGO_Ranking.transform.localPosition.y, this.mGO_Ranking.transform.localPosition.z);
            }
            if (this.mGO_Ranking.transform.localPosition.x < this.rankingContentLimitX)
            {
                this.mGO_Ranking.transform.localPosition = new Vector3(this.rankingContentLimitX, this.mGO_Ranking.transform.localPosition.y, this.mGO_Ranking.transform.localPosition.z);
            }

        }

        /// <summary>
        /// A state machine. With no touch the state is WaitingForTouch; a touch while waiting gives
        /// Touched, which records the start; moving more than 10 units gives Scrolling, which
        /// re-anchors the start so the content does not jump; lifting the finger returns to
        /// WaitingForTouch. None lasts only until the first frame without touches.
        /// </summary>
        private void scrollMovement(GameObject Content)
        {
            if (WrapperReference.TouchCollection.Count == 0)
            {
                this.mScrollableStatus = NEnum_ScrollablePopUpStatus.WaitingForTouch;
            }

            if (WrapperReference.TouchCollection.Count != 0 && this.mScrollableStatus == NEnum_ScrollablePopUpStatus.WaitingForTouch)
            {
                this.mScrollableStatus = NEnum_ScrollablePopUpStatus.Touched;
            }

            switch (this.mScrollableStatus)
            {
                case NEnum_ScrollablePopUpStatus.None:
                    {
                        break;
                    }

                case NEnum_ScrollablePopUpStatus.WaitingForTouch:
                    {
                        break;
                    }

                case NEnum_ScrollablePopUpStatus.Touched:
                    {
                        // A touch is always present when these states are read, because a frame
                        // without touches switches to WaitingForTouch above.
                        NTouchLocation _touch = WrapperReference.TouchCollection[0];
                        this.firstTouchPosition = _touch.Position;
                        this.initialXContentPosition = Content.transform.localPosition.x;
                        this.mScrollableStatus = NEnum_ScrollablePopUpStatus.DecidingTouchPurpose;
                        break;
                    }

                case NEnum_ScrollablePopUpStatus.DecidingTouchPurpose:
                    {
                        NTouchLocation _touch = WrapperReference.TouchCollection[0];
                        // Under 10 units of movement, the touch is still treated as a possible
                        // tap.
                        if (Vector2.Distance(this.firstTouchPosition, _touch.Position) > 10)
                        {
                            this.mScrollableStatus = NEnum_ScrollablePopUpStatus.Scrolling;
                            this.firstTouchPosition = _touch.Position;
                            this.initialXContentPosition = Content.transform.localPosition.x;
                        }
                        break;
                    }

                case NEnum_ScrollablePopUpStatus.Scrolling:
                    {
                        NTouchLocation _touch = WrapperReference.TouchCollection[0];
                        float xMovement = this.firstTouchPosition.x - _touch.Position.x;
                        xMovement = this.firstTouchPosition.x - _touch.Position.x;
                        xMovement *= 0.02f;//the further your finger goes the faster it goes
                        // For example, a finger 100 units left of its start moves the content 2
                        // units left of where the drag began.
                        Content.transform.localPosition = new Vector3(this.initialXContentPosition - xMovement, Content.transform.localPosition.y, Content.transform.localPosition.z);
                        break;
                    }
            }


        }
    }
}
