/*
 * Requests the starting configuration and one user's profile in a single call, and hands both to
 * the caller as typed structs. The constructor builds the request URL from the credential URL for
 * the "configuracion" sheet plus the user table, the user name and the action name. It then
 * registers OnResponseCallback with the base through PreInitialize. The callback parses the reply
 * text into named parameters and fills dtTV_InitialConfiguration and dtTV_UserData from fixed
 * keys. On failure it logs the reply and passes false with default-valued structs.
 */
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using Scripts.com.game.rentevel.data;
using Scripts.com.game.rentevel.persistence;
using Scripts.com.game.trivia_engine.configuration;
using System;

namespace Scripts.com.game.rentevel.database.request
{
    public class TV_WR_GetInitConfiguration : NGoogle_WR_SendGenericRequest
    {
        /// <summary>
        /// Caller's callback; both paths check it for null first, so a null callback simply
        /// discards the result.
        /// </summary>
        private System.Action<bool, dtTV_InitialConfiguration, dtTV_UserData> mResponse;

        public TV_WR_GetInitConfiguration(NGoogle_Spreadsheet spreadsheet, string userName, string user_table, System.Action<bool, dtTV_InitialConfiguration, dtTV_UserData> response) : base(spreadsheet)
        {
            mResponse = response;

            string url = mSpreadsheet.CreateCredentialUrl("configuracion");

            // Each parameter follows the credential URL's own query, which is why every one begins
            // with '&'.
            string fullUrl = url + "&doctors_sheet=" + user_table + "&user_name=" + userName + "&action=TV_GetInitConfiguration";

            PreInitialize(fullUrl, OnResponseCallback);
        }

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            if(isSuccessful)
            {
                var parameters = Assets.Scripts.com.dravazo.framewok.utils.NCommon.GetParameters(wwwResponseText);

                dtTV_InitialConfiguration init_data;
                // The count is read as a float and then cast; the cast truncates toward zero, so
                // 10.0 gives 10 and 9.7 gives 9.
                init_data.QuestionsByLevel              = (int)parameters.Read<float>("answer_quantity_per_level");
                init_data.ScoreByCorrectAnswer          = parameters.Read<float>("score_by_correct_answer");
                init_data.ScoreByIncorrectAnswer        = parameters.Read<float>("score_by_incorrect_answer");
                init_data.ScoreBySecond                 = parameters.Read<float>("score_by_second");
                init_data.Star_1_percentage             = parameters.Read<float>("star_1_percentage");
                init_data.Star_2_percentage             = parameters.Read<float>("star_2_percentage");
                init_data.Star_3_percentage             = parameters.Read<float>("star_3_percentage");
                init_data.SpectatorBonusPercentage      = parameters.Read<float>("spectator_bonus_percentage");

                string emailsAnalyticRaw                = parameters.Read<string>("emails_analytic");
                // The raw value is split on NCommon.SPLITTER_COMMA, so n separators give n+1
                // entries, and an empty value gives one empty entry.
                init_data.AnalyticEmails                = emailsAnalyticRaw.Split(Assets.Scripts.com.dravazo.framewok.utils.NCommon.SPLITTER_COMMA);

                dtTV_UserData user_data;
                // The id is also read as a float and truncated to int, like the question count.
                user_data.IdDoctor      = (int)parameters.Read<float>("ud_id_doctor");
                user_data.Name          = parameters.Read<string>("ud_name");
                user_data.LastName      = parameters.Read<string>("ud_last_name");
                user_data.Speciality    = parameters.Read<string>("ud_speciality");
                user_data.UserName      = parameters.Read<string>("ud_userName");
                user_data.Email_1       = parameters.Read<string>("ud_email1");
                user_data.Email_2       = parameters.Read<string>("ud_email2");
                user_data.Email_3       = parameters.Read<string>("ud_email3");
                user_data.Email_4       = parameters.Read<string>("ud_email4");
                user_data.UserCategory  = parameters.Read<string>("user_category");
                // Every field of this struct local must be assigned before it can be passed on,
                // and no password is read from the reply, so the field is set to empty.
                user_data.Password      = string.Empty;

                // Lower-casing makes "M" and "m" equivalent; any value other than a single m or f,
                // such as "male", maps to Undefined.
                string sex              = parameters.Read<string>("sex").ToLower();
                switch(sex)
                {
                    case "m": user_data.Sex = EnumTV_UserSex.Male;              break;
                    case "f": user_data.Sex = EnumTV_UserSex.Female;            break;
                    default:  user_data.Sex = EnumTV_UserSex.Undefined;         break;
                }

                if (mResponse != null)
                {
                    // isSuccessful is true here, since this branch only runs on success.
                    mResponse(isSuccessful, 
                                init_data,
                                user_data);
                }
            }
            else
            {
                // Logs whatever text came back, prefixed with this object's ToString and the
                // method name.
                Assets.Scripts.com.dravazo.framewok.core.WrapperReference.LogError(this.ToString() + "::OnResponseCallback> " + wwwResponseText);
                if (mResponse != null)
                {
                    // new on these structs gives zeroed fields and null references, so callers
                    // must check the flag before using either struct.
                    mResponse(false, new dtTV_InitialConfiguration(), new dtTV_UserData());
                }
            }
            
        }


    }
}
