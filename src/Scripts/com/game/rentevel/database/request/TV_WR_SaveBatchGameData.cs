/*
 * Saves a user's total score and all twelve spectrum data strings in one request, then reports
 * whether the save worked. The constructor appends every value to the sheet's credential URL as
 * query parameters. The callback turns the reply text into the boolean passed to the caller.
 */
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using Assets.Scripts.com.dravazo.framewok.utils;
using System;

namespace Scripts.com.game.rentevel.database.request
{
    public class TV_WR_SaveBatchGameData : NGoogle_WR_SendGenericRequest
    {
        private System.Action<bool> mResponse;

        public TV_WR_SaveBatchGameData(NGoogle_Spreadsheet spreadsheet, string sheetName, string user_name, 
            int total_score, string game_data_1, string game_data_2, string game_data_3, string game_data_4,
            string game_data_5, string game_data_6, string game_data_7, string game_data_8,
            string game_data_9, string game_data_10, string game_data_11, string game_data_12,
            System.Action<bool> response) : base(spreadsheet)
        {
            mResponse = response;

            string url = mSpreadsheet.CreateCredentialUrl(sheetName);

            // game_data_1 to game_data_12 go under keys with matching numbers, followed by the
            // user name, the score and the action; total_score is written with int's ToString, so
            // 150 becomes "150".
            string fullUrl = url + "&" +
                "game_data_1=" + game_data_1 +
                "&game_data_2=" + game_data_2 +
                "&game_data_3=" + game_data_3 +
                "&game_data_4=" + game_data_4 +
                "&game_data_5=" + game_data_5 +
                "&game_data_6=" + game_data_6 +
                "&game_data_7=" + game_data_7 +
                "&game_data_8=" + game_data_8 +
                "&game_data_9=" + game_data_9 +
                "&game_data_10=" + game_data_10 +
                "&game_data_11=" + game_data_11 +
                "&game_data_12=" + game_data_12 +
                "&user_name=" + user_name +
                "&total_score=" + total_score +
                "&action=" + "TV_SaveBatchGameData";
            PreInitialize(fullUrl, OnResponseCallback);
        }

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            // The transport flag isSuccessful is never consulted; only the reply text decides the
            // result.
            bool value;
            // The callback gets the response text as "true" or "false". Any other text, such as
            // a failed request's error, is logged and the callback gets false.
            bool woking = bool.TryParse(wwwResponseText, out value);
            // bool.TryParse ignores case and surrounding white space, so "True" and " false " are
            // both accepted; a reply of false is passed on as false without being logged.
            if (woking)
            {
                if (mResponse != null)
                    mResponse(value);
            }
            else
            {
                WrapperReference.LogError(wwwResponseText);
                if (mResponse != null)
                    mResponse(false);
            }
                
        }

    }
}
