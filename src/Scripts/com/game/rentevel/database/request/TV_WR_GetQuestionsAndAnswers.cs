/*
 * Downloads the questions of one difficulty group from a named sheet and collects them into a
 * dtTV_QuestionGroup tagged with that group and spectrum. The constructor stores the group and
 * spectrum, appends the group number and action name to the sheet's credential URL, and registers
 * OnResponseCallback. The callback parses the reply as a JSON array and turns each element into
 * named string parameters. It converts the numeric fields and the answer list and adds one Normal
 * question per element. On failure the caller gets dtTV_QuestionGroup.Empty.
 */
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using Assets.Scripts.com.dravazo.framewok.utils;
using LitJson;
using Scripts.com.game.rentevel.data;
using Scripts.com.game.trivia_engine.configuration;
using Scripts.com.game.trivia_engine.data;
using System;

namespace Scripts.com.game.rentevel.database.request
{
    public class TV_WR_GetQuestionsAndAnswers : NGoogle_WR_SendGenericRequest
    {
        /// <summary>
        /// Reply keys for each question record; ParseAnswers and the callback read the record only
        /// through these names.
        /// </summary>
        private const string M_QUESTION_ID     = "question_data";
        private const string M_ANSWER_1_ID     = "answer_1_data";
        private const string M_ANSWER_2_ID     = "answer_2_data";
        private const string M_ANSWER_3_ID     = "answer_3_data";
        private const string M_ANSWER_4_ID     = "answer_4_data";
        private const string M_CORRECT_INDEX   = "correct_index";
        private const string M_TIME_TO_ANSWER  = "time_to_answer";
        private const string M_SUB_GROUP       = "sub_group";

        /// <summary>
        /// Kept from the constructor because the callback needs them to create the group.
        /// </summary>
        private int mDifficultyGroup;
        private EnumTV_Spectrum mSpectrum;
        private System.Action<dtTV_QuestionGroup> mResponse;


        public TV_WR_GetQuestionsAndAnswers(NGoogle_Spreadsheet spreadsheet, EnumTV_Spectrum spectrum, string sheetName, int difficultyGroup, System.Action<dtTV_QuestionGroup> response) : base(spreadsheet)
        {
            mResponse       = response;
            mSpectrum       = spectrum;
            mDifficultyGroup = difficultyGroup;
            
            string url = mSpreadsheet.CreateCredentialUrl(sheetName);

            string fullUrl = url + "&difficultyGroup=" + difficultyGroup.ToString() + "&action=" + "TV_GetQuestionsAndAnswers";
            PreInitialize(fullUrl, OnResponseCallback);
        }

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            if (isSuccessful)
            {
                // The reply must be a top-level JSON array; an empty array yields a group with no
                // questions that is still passed to the callback.
                JsonData[] rootData = JsonMapper.ToObject<JsonData[]>(wwwResponseText);
                dtTV_QuestionGroup question_group = dtTV_QuestionGroup.Create(mDifficultyGroup, mSpectrum);

                for (int i = 0; i < rootData.Length; i++)
                {
                    JsonData record_data = rootData[i];
                    // Keys must match the lower-case constants above; all values are kept as strings.
                    NDynamicObject parameters = NCommon.GetParameters(true, record_data.ToString());

                    // Numeric fields arrive as strings and are parsed here, so a correct_index of
                    // "2" becomes 2, and text that is not a number throws before the callback is
                    // reached.
                    question_group.AddQuestion( question            : parameters.ReadAndForceCast<string>(M_QUESTION_ID),
                                                answers             : ParseAnswers(parameters),
                                                correctIndex        : int.Parse(    parameters.ReadAndForceCast<string>(M_CORRECT_INDEX)    ),
                                                timeToAnswer        : float.Parse(  parameters.ReadAndForceCast<string>(M_TIME_TO_ANSWER)   ),
                                                sub_group           : int.Parse(    parameters.ReadAndForceCast<string>(M_SUB_GROUP)        ),
                                                type                : EnumTV_QuestionType.Normal
                                                );
                }

                if (mResponse != null)
                    mResponse(question_group);
            }
            else
            {
                if (mResponse != null)
                    mResponse(dtTV_QuestionGroup.Empty);
            }

        }


        /// <summary>
        /// Builds the answer array from three or four answer keys; the array's length tells how
        /// many choices the question has.
        /// </summary>
        private string[] ParseAnswers(NDynamicObject parameters)
        {
            string[] answers = null;

            string answer_4 = parameters.Read<string>(M_ANSWER_4_ID);
            // An empty answer_4 gives three answers, {a1, a2, a3}; a non-empty one gives four,
            // with answer_4 at index 3.
            bool hasAnswer4 = answer_4.Length > 0;
            if (hasAnswer4)
            {
                answers = new string[4];
                answers[3] = parameters.Read<string>(M_ANSWER_4_ID);
            }
            else
            {
                answers = new string[3];
            }

            // The first three slots are filled whatever the array size.
            answers[0] = parameters.Read<string>(M_ANSWER_1_ID);
            answers[1] = parameters.Read<string>(M_ANSWER_2_ID);
            answers[2] = parameters.Read<string>(M_ANSWER_3_ID);

            return answers;
        }


    }
}
