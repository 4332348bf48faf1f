/*
 * Requests one user's stored game data with the TV_GetGameData action and hands the parsed reply
 * to the callback, tagged with the requested user name under "username". A reply that cannot be
 * parsed leaves the object null instead of throwing. When the reply reports success and holds
 * "user_doctor", its per-spectrum cells are converted into a "user_game_data" value. The
 * callback's flag is the transfer result, not the reply's "success" field, so callers must inspect
 * the object, which may be null.
 */
using System;
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framework;
using Scripts.com.game.rentevel.database.game_data;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using UnityEngine;
using Scripts.com.game.trivia_engine.configuration;

namespace Scripts.com.game.rentevel.database.request
{
    public class TV_WR_GetGameData : NGoogle_WR_SendGenericRequest
    {
        private string mUsername;
        private Action<bool, NDynamicObject> mResponse;

        public TV_WR_GetGameData(NGoogle_Spreadsheet spreadsheet, string sheetName, string user_name, Action<bool, NDynamicObject> response) 
            : base(spreadsheet)
        {
            mUsername = user_name;
            mResponse = response;

            string url_credentials = mSpreadsheet.CreateCredentialUrl(sheetName);
            // Produces "&user_name=<name>&action=TV_GetGameData" after the credential URL.
            string _url = url_credentials + string.Format("&{0}{1}&{2}{3}", "user_name=",user_name,"action=", "TV_GetGameData");
            

            PreInitialize(_url, this.OnResponseCallback);
        }

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            if (isSuccessful)
            {
                NDynamicObject tvParameters = null;

                //Esto ocurre cuando el usuario jamás ha jugado.
                //A pesar de retornar non-success (lo que queremos), el callback entro en el OnResponseCallback,
                //implicando que el request fue un exito, pero el NDynamicObject instanciado a null
                try
                {
                    tvParameters = NCommon.GetParameters(wwwResponseText);
                }
                catch (Exception)
                {
                }
                
                // A missing or unparsable "success" value counts as false, which skips the
                // conversion below.
                bool success = false;

                if ((tvParameters != null) && (tvParameters.HasProperty("success")))
                {
                    success = tvParameters.Read<bool>("success");
                }

                // The service keeps one hex cell per spectrum ("gd_1".."gd_12"); they are read into
                // the user_game_data form that TV_DatabaseGameData.ParseGameDataFromDatabase reads.
                if (success && tvParameters.HasProperty("user_doctor"))
                {
                    tvParameters.Write<dtTV_UserGameData>("user_game_data", TV_WR_GetUserData_Offline.ReadUserGameData(tvParameters));
                }

                if (mResponse != null)
                {
                    if (tvParameters != null)
                    {
                        // This extra property counts toward the PropertyCount that
                        // TV_DatabaseGameData.ParseGameDataFromDatabase uses to bound its row
                        // loop.
                        tvParameters.Write<string>("username", mUsername);
                    }
                    mResponse(isSuccessful, tvParameters);
                }                
            }
            else
            {
                // Transfer failures are logged with the raw response text and reported as (false,
                // null).
                WrapperReference.LogError(this.ToString() + "::OnResponseCallback> " + wwwResponseText);
                if (mResponse != null)
                {
                    mResponse(false, null);
                }
            }
        }
    }
}
