using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using System;

namespace Scripts.com.game.rentevel.database.request
{
    /// <summary>
    /// Appends one played level to the "historial" sheet; the service adds the date. Nobody waits
    /// for the answer, so a failure is only logged.
    /// </summary>
    public class TV_WR_InsertToScoreHistory : NGoogle_WR_SendGenericRequest
    {
        public TV_WR_InsertToScoreHistory(NGoogle_Spreadsheet spreadsheet, int id_doctor, int spectrum, int level, int score, int stars) : base(spreadsheet)
        {
            string url = mSpreadsheet.CreateCredentialUrl("historial");
            string fullUrl = url + "&id_doctor=" + id_doctor + "&spectrum=" + spectrum + "&level=" + level +
                "&score=" + score + "&stars=" + stars + "&action=TV_InsertToScoreHistory";
            PreInitialize(fullUrl, OnResponseCallback);
        }

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            bool value;
            if (!isSuccessful || !bool.TryParse(wwwResponseText, out value) || !value)
                WrapperReference.LogError(this.ToString() + "::OnResponseCallback> " + wwwResponseText);
        }

    }
}
