/*
 * Fetches only the starting configuration from the given sheet and returns it in an NDynamicObject
 * under the key "init_config". The constructor appends the offline action to the sheet's
 * credential URL and registers OnResponseCallback through PreInitialize. The callback normalises
 * the reply text, reads each setting with ReadAndForceCast, and writes the filled struct into a
 * new NDynamicObject for the caller.
 */
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using Assets.Scripts.com.dravazo.framewok.utils;
using Scripts.com.game.trivia_engine.configuration;
using System;

namespace Scripts.com.game.rentevel.database.request
{
    public class TV_WR_GetInitConfiguration_Offline : NGoogle_WR_SendGenericRequest
    {
        /// <summary>
        /// Receives a null payload whenever the result is false.
        /// </summary>
        private System.Action<bool, NDynamicObject> mResponse;

        public TV_WR_GetInitConfiguration_Offline(NGoogle_Spreadsheet spreadsheet, string sheet, System.Action<bool, NDynamicObject> response) : base(spreadsheet)
        {
            mResponse = response;

            string url = mSpreadsheet.CreateCredentialUrl(sheet);
            string fullUrl = url + "&action=TV_GetInitConfiguration_Offline";
            PreInitialize(fullUrl, OnResponseCallback);
        }

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            // A response wrapped in double quotes has one quote removed from each end before
            // parsing; an empty response counts as a failed request.
            if (!string.IsNullOrEmpty(wwwResponseText) && wwwResponseText[0] == '"')
                wwwResponseText = wwwResponseText.Remove(0, 1);
            // Trace for a reply of two quote characters: the first check leaves one quote, this
            // check removes it, and the empty string left over becomes a failure on the next line.
            if (!string.IsNullOrEmpty(wwwResponseText) && wwwResponseText[wwwResponseText.Length - 1] == '"')
                wwwResponseText = wwwResponseText.Remove(wwwResponseText.Length - 1, 1);
            // A transport failure stays a failure even when text came back.
            isSuccessful = isSuccessful && !string.IsNullOrEmpty(wwwResponseText);

            if (isSuccessful)
            {
                var collected_data = new NDynamicObject();
                var parameters = NCommon.GetParameters(wwwResponseText);
                

                dtTV_InitialConfiguration init_data;
                // Unlike the online request, the count is converted straight to int by
                // ReadAndForceCast rather than being read as a float and cast.
                init_data.QuestionsByLevel              = parameters.ReadAndForceCast<int>("answer_quantity_per_level");
                init_data.ScoreByCorrectAnswer          = parameters.ReadAndForceCast<float>("score_by_correct_answer");
                init_data.ScoreByIncorrectAnswer        = parameters.ReadAndForceCast<float>("score_by_incorrect_answer");
                init_data.ScoreBySecond                 = parameters.ReadAndForceCast<float>("score_by_second");
                init_data.Star_1_percentage             = parameters.ReadAndForceCast<float>("star_1_percentage");
                init_data.Star_2_percentage             = parameters.ReadAndForceCast<float>("star_2_percentage");
                init_data.Star_3_percentage             = parameters.ReadAndForceCast<float>("star_3_percentage");
                init_data.SpectatorBonusPercentage      = parameters.ReadAndForceCast<float>("spectator_bonus_percentage");

                string emailsAnalyticRaw = parameters.ReadAndForceCast<string>("emails_analytic");
                // Split as in the online request: n separators give n+1 addresses, and an empty
                // value gives one empty entry.
                init_data.AnalyticEmails = emailsAnalyticRaw.Split(NCommon.SPLITTER_COMMA);

                // This reply carries no user data, so "init_config" is the only key written.
                collected_data.Write("init_config", init_data);

                if (mResponse != null)
                    mResponse(true, collected_data);
            }
            else
            {
                if (mResponse != null)
                    mResponse(isSuccessful, null);
            }

        }


    }
}
