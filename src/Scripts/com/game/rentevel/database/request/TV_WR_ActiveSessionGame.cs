/*
 * Builds a request to the "sesiones" sheet that carries the doctor id, access code, spectrum and
 * level, hands it to the base class through PreInitialize, and reduces the reply text to one bool
 * for the caller.
 */
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using System;

namespace Scripts.com.game.rentevel.database.request
{
    /// <summary>
    /// Records in the "sesiones" sheet the spectrum and level the doctor is playing.
    /// </summary>
    public class TV_WR_ActiveSessionGame : NGoogle_WR_SendGenericRequest
    {
        private System.Action<bool> mResponse;

        public TV_WR_ActiveSessionGame(NGoogle_Spreadsheet spreadsheet, int id_doctor, string access_code, int spectrum, int level, System.Action<bool> response) : base(spreadsheet)
        {
            mResponse = response;

            string url = mSpreadsheet.CreateCredentialUrl("sesiones");
            string fullUrl = url + "&id_doctor=" + id_doctor + "&access_code=" + access_code +
                "&spectrum=" + spectrum + "&level=" + level + "&action=TV_ActiveSessionGame";
            PreInitialize(fullUrl, OnResponseCallback);
        }

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            bool value;
            // The caller gets true only if the request succeeded and the reply parses as the bool
            // true, and bool.TryParse ignores case and surrounding spaces, so " True " passes.
            // Text that is not a bool is logged, while "false" just yields false.
            bool woking = bool.TryParse(wwwResponseText, out value);
            if (!woking)
                WrapperReference.LogError(this.ToString() + "::OnResponseCallback> " + wwwResponseText);

            if (mResponse != null)
                mResponse(isSuccessful && woking && value);
        }

    }
}
