/*
 * Requests the highscore list with the TV_GetHighScore action, built on the credential URL of the
 * doctors sheet, with the user sheet and category passed as extra parameters. The reply's rows
 * become dtTV_DBUserScore values, sorted so the highest score comes first. The callback gets
 * (true, array), or (false, null) on a failed transfer.
 */
using System;
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framework;
using Assets.Scripts.com.dravazo.framewok.utils;
using Scripts.com.game.rentevel.database.game_data;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using Assets.Scripts.com.dravazo.framewok.core;
using Scripts.com.game.rentevel.data;

namespace Scripts.com.game.rentevel.database.request
{
    public class TV_WR_GetHighscore : NGoogle_WR_SendGenericRequest
    {
        private Action<bool, dtTV_DBUserScore[]> mResponse;

        public TV_WR_GetHighscore(NGoogle_Spreadsheet spreadsheet, string sheet_doctors, string sheet_users, string user_category, Action<bool, dtTV_DBUserScore[]> response)
            : base(spreadsheet)
        {
            mResponse = response;

            string url_credentials = mSpreadsheet.CreateCredentialUrl(sheet_doctors);
            // Appends "&sheet_users=<sheet>&user_category=<category>&action=TV_GetHighScore".
            string _url = url_credentials + string.Format("{0}{1}{2}{3}&{4}{5}", "&sheet_users=", sheet_users, "&user_category=", user_category, "action=", "TV_GetHighScore");

            
            PreInitialize(_url, this.OnResponseCallback);
        }

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            if (isSuccessful)
            {
                NDynamicObject tvParameters = NCommon.GetParameters(wwwResponseText);
                // No "success" flag is checked here. The row count is read as a float and
                // truncated, and it sizes the result array.
                int length = (int)tvParameters.Read<float>("length");
                dtTV_DBUserScore[] tvDBUserScoreArray = new dtTV_DBUserScore[length];

                for (int i = 0; i < length; ++i)
                {
                    dtTV_DBUserScore tvDBUserScore;

                    tvDBUserScore.UserName  = tvParameters.Read<string>("username_" + i);
                    tvDBUserScore.Name      = tvParameters.Read<string>("name_" + i);
                    tvDBUserScore.LastName  = tvParameters.Read<string>("lastname_" + i);
                    tvDBUserScore.Sex       = tvParameters.Read<string>("sex_" + i);
                    // Scores also arrive as floats and are truncated: 120.0 gives 120.
                    tvDBUserScore.Score     = (int)tvParameters.Read<float>("total_score_" + i);

                    tvDBUserScoreArray[i]           = tvDBUserScore;
                }

                // Uses dtTV_DBUserScore.CompareTo, which sorts descending: scores 5, 20 and 12 end
                // as 20, 12, 5.
                Array.Sort<dtTV_DBUserScore>(tvDBUserScoreArray);

                if (mResponse != null)
                {
                    mResponse(isSuccessful, tvDBUserScoreArray);
                }
            }
            else
            {
                if (mResponse != null)
                {
                    mResponse(isSuccessful, null);
                }
            }
        }
    }
}
