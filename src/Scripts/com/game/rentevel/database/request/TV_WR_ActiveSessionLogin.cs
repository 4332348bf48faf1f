/*
 * Reports a login to the "sesiones" sheet with the doctor id, access code and user type, then
 * turns the reply text into one bool for the caller.
 */
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using System;

namespace Scripts.com.game.rentevel.database.request
{
    /// <summary>
    /// Marks the doctor's session as started in the "sesiones" sheet, with no spectrum or level yet.
    /// </summary>
    public class TV_WR_ActiveSessionLogin : NGoogle_WR_SendGenericRequest
    {
        private System.Action<bool> mResponse;

        public TV_WR_ActiveSessionLogin(NGoogle_Spreadsheet spreadsheet, int id_doctor, string access_code, string user_type, System.Action<bool> response) : base(spreadsheet)
        {
            mResponse = response;

            string url = mSpreadsheet.CreateCredentialUrl("sesiones");
            // user_type and access_code go into the query exactly as given, joined with '&' onto
            // the URL from CreateCredentialUrl.
            string fullUrl = url + "&id_doctor=" + id_doctor + "&access_code=" + access_code +
                "&user_type=" + user_type + "&action=TV_ActiveSessionLogin";
            PreInitialize(fullUrl, OnResponseCallback);
        }

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            bool value;
            bool woking = bool.TryParse(wwwResponseText, out value);
            if (!woking)
                WrapperReference.LogError(this.ToString() + "::OnResponseCallback> " + wwwResponseText);

            // A null callback is skipped. Otherwise it gets true only for a successful request
            // whose reply parses to true, such as "true", while a reply like "error" is logged and
            // gives false.
            if (mResponse != null)
                mResponse(isSuccessful && woking && value);
        }

    }
}
