/*
 * Holds a finished level's result behind an access-code popup until the signed-in spectator's code
 * is typed, then records and reports it. OnConfirmationProcess copies the result into the
 * mConfirmationStored_ fields and plays the appear animation. When that animation ends, the popup
 * stands and a touch listener is registered. Tapping the code field opens the on-screen keyboard;
 * Update_Configuration copies its text every frame and masks it once the keyboard closes. The OK
 * button compares the code with TV_StaticSettings.AccessCodeSpectator_SignedIn, and on a match the
 * end of the disappear animation saves the level, adds a score history row, shows the scorecard,
 * saves progress and emails a report. InitializeConfirmation must run first, because the other
 * members use the popup, text and animation references it finds.
 */
using System;
using System.Linq;
using Assets.Scripts.com.dravazo.framewok.components.animation;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
using Assets.Scripts.com.dravazo.framewok.core.math;
using Assets.Scripts.com.dravazo.framewok.utils;
using UnityEngine;
using Scripts.com.game.rentevel.data;
using Assets.Scripts.com.dravazo.framewok.components.scene;
using Scripts.com.game.trivia_engine.configuration;
using Scripts.com.game.rentevel.database;
using Scripts.com.game.rentevel.database.game_data;
using System.Collections.Generic;


namespace Scripts.com.game.rentevel
{
    public partial class TV_RentevelGame
    {
        //----------------------------------
        // Variables
        //----------------------------------
        private GameObject mGO_ConfirmationPopup;
        /// <summary>
        /// The popup's animation state (hide, appear, stand or disappear) is its only state, and
        /// the OK button acts only in stand.
        /// </summary>
        private NAnimationController mAC_Confirmation;

        /// <summary>
        /// OnConfirmationProcess fills these fields and they are read only after the code is
        /// accepted, when the disappear animation ends; a new result overwrites the previous one.
        /// </summary>
        private EnumTV_GameLevel mConfirmationStored_GameLevel;
        private int mConfirmationStored_CorrectAnswers;
        private int mConfirmationStored_IncorrectAnswers;
        private float mConfirmationStored_TimeSpent;
        private int mConfirmationStored_Score;
        private EnumTV_LevelStars mConfirmationStored_StarsWinned;
        private EnumTV_Spectrum mConfirmationStored_SheetNameSpectrum;

        /// <summary>
        /// The keyboard opened from the code field; Update_Configuration reads it only while
        /// mConfirmation_InteractionText is true.
        /// </summary>
        private TouchScreenKeyboard mCurrentKeyboard;
        /// <summary>
        /// After the keyboard closes, this shows either the placeholder "Codigo" or one '*' per
        /// typed character, never the code itself.
        /// </summary>
        private TextMesh mTM_AccessCode;

        /// <summary>
        /// True from the moment the keyboard is opened until it is seen closed; it guards every
        /// read of mCurrentKeyboard.
        /// </summary>
        private bool mConfirmation_InteractionText;
        /// <summary>
        /// Raw keyboard text, or "Codigo" when the keyboard closed with nothing typed; it starts
        /// empty.
        /// </summary>
        private string mConfirmation_AccessCode;


        //----------------------------------
        // Methods
        //----------------------------------
        private void InitializeConfirmation()
        {
            this.mConfirmation_AccessCode = string.Empty;
            this.mConfirmation_InteractionText = false;

            this.mGO_ConfirmationPopup = GameObject.Find("PFab_ConfirmationPopup");

            this.mTM_AccessCode = NUnityUtils.GetChildFromNestedParents(mGO_ConfirmationPopup, "code").GetComponent<TextMesh>();


            this.mAC_Confirmation = this.mGO_ConfirmationPopup.GetComponent<NAnimationController>();
            // The popup starts hidden; only OnConfirmationProcess moves it to appear.
            this.mAC_Confirmation.GotoState("anim_confirmation_hide");

            // One listener serves the whole life of the popup and dispatches on the name of the
            // animation that finished.
            this.mAC_Confirmation.AddEventListener(NEnumAnimationState.OnAnimationEnd, OnEndAnimation_Confirmation);
        }

        private void OnEndAnimation_Confirmation(NEnumAnimationState state, string animation)
        {
            // Only the ends of appear and disappear act; the end of stand or hide does nothing.
            switch (animation)
            {
                case "anim_confirmation_appear":
                    {
                        // From here on, touches are listened for, and OnTouchObject_Confirmation
                        // also checks for this stand state before reacting.
                        this.mAC_Confirmation.GotoState("anim_confirmation_stand");


                        // The listener goes on the scene instance held by the object named
                        // NUnityScene, and one is added each time the popup appears.
                        GameObject.Find("NUnityScene").GetComponent<NUnityScene>().SceneInstance.AddEventListener(EnumNSceneFunctionalities.OnTouchCollider_Pressed, this.OnTouchObject_Confirmation);

                        break;
                    }

                case "anim_confirmation_disappear":
                    {
                        this.mAC_Confirmation.GotoState("anim_confirmation_hide");

                        // The stored result is recorded only now, after the code matched, whereas
                        // the doctor path in OnEnd_TriviaGame records it at once; the total below
                        // is computed after this call, so it runs on data that already holds the
                        // level.
                        TV_Database.Instance.GameData.AddOrUpdateLevel(this.mSheetName_Spectrum, this.mConfirmationStored_CorrectAnswers, this.mConfirmationStored_IncorrectAnswers, this.mConfirmationStored_TimeSpent, this.mConfirmationStored_Score, this.mConfirmationStored_GameLevel, this.mConfirmationStored_StarsWinned);

                        // Get data
                        string dataStringStream = TV_Database.Instance.GameData.GetDataStreamInString(this.mConfirmationStored_SheetNameSpectrum);
                        // Calculate total score of game
                        float old_total_score = TV_Database.Instance.GameData.Calculate_TotalScoreOfGame();


                        string dataStringStream_AWS = string.Empty;
                        int dataByteSize_AWS = -1;
                        string g1_AWS = string.Empty; string g2_AWS = string.Empty;
                        string g3_AWS = string.Empty; string g4_AWS = string.Empty;
                        string g5_AWS = string.Empty; string g6_AWS = string.Empty;
                        string g7_AWS = string.Empty; string g8_AWS = string.Empty;

                        TV_Database.Instance.GameData.GetDataStreamInString_AWS(mSheetName_Spectrum, out  dataStringStream_AWS, out dataByteSize_AWS, out  g1_AWS, out  g2_AWS, out  g3_AWS, out  g4_AWS, out  g5_AWS, out  g6_AWS, out  g7_AWS);

                        // OnEnd_TriviaGame filled the mCurrent fields before the popup opened, so
                        // this history row carries the same result as the stored fields.
                        this.AddToScoreHistory(this.mCurrentGama, this.mCurrentLevel, this.mCurrentScoreGained, this.mCurrentStarsWinned);


                        // The scorecard is shown before the save so that UpdateRanking, which
                        // fills rows only while the card is showing or standing, takes the ranking
                        // that arrives after the save.
                        this.ShowScorecard(this.mLevel, mConfirmationStored_Score, (int)old_total_score, mConfirmationStored_StarsWinned, this.mConfirmationStored_SheetNameSpectrum);

                        // As in the doctor path, the save's answer asks for the ranking.
                        this.SaveProgressToDatabase((int)old_total_score, dataStringStream);



                        // Send analytics via email
                        string subject = "[Mensaje Automático] Estadística del Doctor: " + TV_StaticSettings.UserData.Name + " " + TV_StaticSettings.UserData.LastName + " en el Nivel: " + ((EnumTV_GameLevel)(byte)this.mLevel).ToString() + " en la Gama: " + this.mSheetName_Spectrum.ToString();
                        // The body is HTML: <b> marks the headings and <br> breaks the lines.
                        string message = string.Empty;
                        // The "s" format gives the sortable pattern
                        // year-month-dayThour:minute:second, the same in every culture.
                        message += "<b>Este es un mensaje auto-generado por la aplicación de Dr.Game para reportar un nivel jugado generado el: " + System.DateTime.Now.ToString("s") + ".</b><br><br>";
                        message += "<b>Datos del Jugador</b><br>";
                        message += "Usuario del Doctor: " + TV_StaticSettings.UserData.UserName + "<br>";
                        message += "Nombre del Doctor:  " + TV_StaticSettings.UserData.Name + " " + TV_StaticSettings.UserData.LastName + "<br><br>";

                        message += "<b>Estadistica del nivel jugado</b><br>";
                        message += "Nivel Jugado:               " + ((EnumTV_GameLevel)(byte)this.mLevel).ToString() + "<br>";
                        message += "Gama Jugada:                " + this.mSheetName_Spectrum.ToString() + "<br>";
                        message += "Puntaje ganado en el nivel: " + mConfirmationStored_Score + "<br>";
                        // The total comes from Calculate_TotalScoreOfGame after AddOrUpdateLevel
                        // and is truncated to int, the same value the scorecard shows.
                        message += "Puntaje acumulado:          " + ((int)old_total_score) + "<br>";
                        message += "Estrellas ganadas:          " + mConfirmationStored_StarsWinned.ToString() + "<br>";
                        message += "Respuestas correctas:       " + mConfirmationStored_CorrectAnswers.ToString() + "<br>";
                        message += "Respuestas incorrectas:     " + mConfirmationStored_IncorrectAnswers.ToString() + "<br>";
                        // TimeSpent is a float, so it prints with decimals and the current
                        // culture's decimal separator.
                        message += "Tiempo jugado en segundos:  " + mConfirmationStored_TimeSpent.ToString() + "<br><br>";

                        message += "<b>Espectador involucrado</b><br>";
                        // Only the spectator path has this section; the doctor report in
                        // OnEnd_TriviaGame ends after the time played.
                        message += "Nombre del Espectador:      " + TV_StaticSettings.Spectator_FullName + "<br>";

                        // The configured analytics addresses always receive the report, and the
                        // user's own addresses are appended after them.
                        List<string> toSendList = TV_StaticSettings.InitialConfiguration.AnalyticEmails.ToList<string>();

                        // A user address is added only when it is longer than two characters, so
                        // an empty value or one such as "-" is skipped; duplicates are not
                        // removed.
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

                        // One call carries the subject, the HTML body and the whole recipient
                        // array.
                        NCommon.SendEmailToGmail(
                            "game.reports@mail.example",
                            "YOUR_EMAIL_PASSWORD",
                            subject,
                            message,
                            toSendList.ToArray());

                        break;
                    }
            }
        }

        /// <summary>
        /// Entry point of the spectator path, called from OnEnd_TriviaGame; it only stores the
        /// result and opens the popup, and nothing is saved until the code is accepted.
        /// </summary>
        private void OnConfirmationProcess(EnumTV_GameLevel game_level,
            int correctAnswers,
            int incorrectAnswers,
            float timeSpent,
            int score,
            EnumTV_LevelStars stars_winned,
            EnumTV_Spectrum sheetName_spectrum)
        {
            this.mConfirmationStored_GameLevel = game_level;
            this.mConfirmationStored_CorrectAnswers = correctAnswers;
            this.mConfirmationStored_IncorrectAnswers = incorrectAnswers;
            this.mConfirmationStored_TimeSpent = timeSpent;
            this.mConfirmationStored_Score = score;
            this.mConfirmationStored_StarsWinned = stars_winned;
            this.mConfirmationStored_SheetNameSpectrum = sheetName_spectrum;

            // The opening sound is one of the numbered ventana_in variants, chosen by
            // NMath.RandomClamp(1, 2).
            mSoundManager.PlaySound("sounds/ventana_in_" + NMath.RandomClamp(1, 2));

            this.mAC_Confirmation.GotoState("anim_confirmation_appear");
            // The field is cleared for each new popup, so the first tap on it shows the
            // placeholder.
            mTM_AccessCode.text = string.Empty;
        }

        private void OnTouchObject_Confirmation(EnumNSceneFunctionalities sceneEvent, dtNSceneArguments args)
        {
            // Taps during appear, disappear and hide are ignored; only the standing popup reacts.
            if (this.mAC_Confirmation.CurrentState == "anim_confirmation_stand")
            {
                // Dispatches on the name of the object whose collider was touched.
                switch (args.Parameter.name)
                {
                    case "code_confirmation_bg":
                        {
                            // An empty field becomes the "Codigo" placeholder, and the field text
                            // (placeholder or masked stars) becomes the keyboard's starting text.
                            mTM_AccessCode.text = mTM_AccessCode.text == string.Empty ? "Codigo" : mTM_AccessCode.text;
                            // Hides the text line that some platforms show above the on-screen
                            // keyboard, so only the popup field shows the entry.
                            TouchScreenKeyboard.hideInput = true;
                            // The arguments ask for the default layout, no autocorrection and a
                            // single line.
                            this.mCurrentKeyboard = TouchScreenKeyboard.Open(mTM_AccessCode.text, TouchScreenKeyboardType.Default, false, false);

                            // From now on, Update_Configuration polls this keyboard every frame.
                            this.mConfirmation_InteractionText = true;

                            mSoundManager.PlaySound("sounds/btn_text_box", false, 1F, true);
                            break;
                        }

                    case "button_confirmation_ok":
                        {
                            // This becomes false only when nothing was typed and the field shows
                            // the placeholder; in that case the button does nothing, not even the
                            // error sound.
                            bool is_valid_to_write = true;
                            string asked_code = string.Empty;

                            // in function of user clicking
                            // a. if clicking 'OK' and already wrote, then self-assign

                            // 1. clicking login but writting blank correct inputed
                            if (this.mConfirmation_AccessCode.Length > 0)
                            {
                                // Reopening the keyboard seeds it with the masked text, so a code
                                // that begins with '*' came from that mask; in that case, and for
                                // the placeholder, the field's text is compared instead.
                                if (this.mConfirmation_AccessCode[0] == '*' || this.mConfirmation_AccessCode == "Codigo")
                                {
                                    asked_code = mTM_AccessCode.text;
                                }
                                else
                                {
                                    // In the usual case, typing "1234" leaves the field showing
                                    // "****" and compares "1234".
                                    asked_code = this.mConfirmation_AccessCode;
                                }
                            }
                            else
                            {
                                // Nothing has been typed yet, so the field's text is compared; it
                                // is empty if the field was never tapped.
                                asked_code = mTM_AccessCode.text;
                                if (mTM_AccessCode.text == "Codigo")
                                {
                                    is_valid_to_write = false;
                                }
                            }

                            if (is_valid_to_write)
                            {
                                // This is an exact, case-sensitive string comparison with the
                                // signed-in spectator's code.
                                if (asked_code == TV_StaticSettings.AccessCodeSpectator_SignedIn)
                                {
                                    // The saving happens when this animation ends, in
                                    // OnEndAnimation_Confirmation.
                                    this.mAC_Confirmation.GotoState("anim_confirmation_disappear");
                                    mSoundManager.PlaySound("sounds/ventana_out", false, 0.5f, true);
                                }
                                else
                                {
                                    // A wrong code only plays an error sound; the popup stays and
                                    // the code can be typed again.
                                    mSoundManager.PlaySound("sounds/fx_no_inicia", false, 1F, true);
                                }
                            }

                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Called every frame from Update; it does nothing while no keyboard is open.
        /// </summary>
        public void Update_Configuration(float dt)
        {
            if (this.mConfirmation_InteractionText)
            {
                // The text is copied every frame, so what is kept is the text read in the frame
                // the keyboard is first seen closed.
                this.mConfirmation_AccessCode = this.mCurrentKeyboard.text;

                // The keyboard counts as closed when it is inactive, done or cancelled.
                if (!this.mCurrentKeyboard.active ||
                    this.mCurrentKeyboard.done ||
                    this.mCurrentKeyboard.wasCanceled)
                {
                    // Polling stops here, so the mask below is built only once per keyboard
                    // session.
                    this.mConfirmation_InteractionText = false;

                    // A closed keyboard with no text turns into the placeholder, which the field
                    // shows as it is. A typed code shows one '*' per character, for example "1234"
                    // shows as "****".
                    this.mConfirmation_AccessCode = this.mConfirmation_AccessCode == string.Empty ? "Codigo" : this.mConfirmation_AccessCode;

                    if (this.mConfirmation_AccessCode == "Codigo")
                    {
                        this.mTM_AccessCode.text = this.mConfirmation_AccessCode;
                    }
                    else
                    {
                        this.mTM_AccessCode.text = string.Empty;
                        for (int i = 0; i < mConfirmation_AccessCode.Length; i++)
                        {
                            this.mTM_AccessCode.text += "*";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is held to release; Free calls this together with Free_Scorecard.
        /// </summary>
        public void Free_Configuration()
        {
        }
    }
}
