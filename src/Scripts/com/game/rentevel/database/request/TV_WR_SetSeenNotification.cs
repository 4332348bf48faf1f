using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using System;

namespace Scripts.com.game.rentevel.database.request
{
    /// <summary>
    /// Marks one row of the "notificaciones" sheet as seen. Nobody waits for the answer, so a
    /// failure is only logged.
    /// </summary>
    public class TV_WR_SetSeenNotification : NGoogle_WR_SendGenericRequest
    {
        public TV_WR_SetSeenNotification(NGoogle_Spreadsheet spreadsheet, int id_notification) : base(spreadsheet)
        {
            string url = mSpreadsheet.CreateCredentialUrl("notificaciones");
            string fullUrl = url + "&id_notification=" + id_notification + "&action=TV_SetSeenNotification";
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
