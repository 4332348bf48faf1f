/*
 * Saves one spectrum's data string and the user's total score, then reports success as a boolean.
 * The constructor builds the query from the spectrum, the data, the user name and the score. The
 * callback decides the result from the reply text alone.
 */
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using Assets.Scripts.com.dravazo.framewok.utils;
using System;

namespace Scripts.com.game.rentevel.database.request
{
    public class TV_WR_SaveGameData : NGoogle_WR_SendGenericRequest
    {
        private System.Action<bool> mResponse;

        public TV_WR_SaveGameData(NGoogle_Spreadsheet spreadsheet, string sheetName, string user_name, string spectrum, int total_score, string game_data, System.Action<bool> response) : base(spreadsheet)
        {
            mResponse = response;

            string url = mSpreadsheet.CreateCredentialUrl(sheetName);
            // spectrum is sent as the text the caller passes, unchanged.
            string fullUrl = url + "&" + "spectrum=" + spectrum +
                "&game_data=" + game_data + "&user_name=" + user_name +
                "&total_score=" + total_score + "&action=" + "TV_SaveGameData";
            PreInitialize(fullUrl, OnResponseCallback);
        }

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            bool value;
            // As with the batch save, a response that is not a boolean is logged and the callback
            // gets false.
            bool woking = bool.TryParse(wwwResponseText, out value);
            // A parsed false is forwarded as false without logging, so the flag alone does not
            // tell a refused save from a failed request.
            if (woking)
            {
                if (mResponse != null)
                    mResponse(value);
            }
            else
            {
                WrapperReference.LogError(this.ToString() + "::OnResponseCallback> " + wwwResponseText);
                if (mResponse != null)
                    mResponse(false);
            }
                
        }

    }
}
