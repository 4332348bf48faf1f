/*
 * Asks the "notificaciones" sheet for the doctor's unseen count and parses the reply into named
 * parameters with NCommon.GetParameters. If an unwatched value is present, the caller gets a
 * one-element array holding it. Any other outcome reports failure with a null array.
 */
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using Assets.Scripts.com.dravazo.framewok.utils;
using Scripts.com.game.rentevel.database.game_data;
using System;

namespace Scripts.com.game.rentevel.database.request
{
    /// <summary>
    /// Counts the doctor's notifications not yet seen; the reply "unwatched:N;" comes back as a
    /// one-entry array.
    /// </summary>
    public class TV_WR_GetNotSeenNotificationsNumber : NGoogle_WR_SendGenericRequest
    {
        private System.Action<bool, dtTV_DBNotSeenNotif[]> mResponse;

        public TV_WR_GetNotSeenNotificationsNumber(NGoogle_Spreadsheet spreadsheet, int id_doctor, System.Action<bool, dtTV_DBNotSeenNotif[]> response) : base(spreadsheet)
        {
            mResponse = response;

            string url = mSpreadsheet.CreateCredentialUrl("notificaciones");
            string fullUrl = url + "&id_doctor=" + id_doctor + "&action=TV_GetNotSeenNotificationsNumber";
            PreInitialize(fullUrl, OnResponseCallback);
        }

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            NDynamicObject parameters = null;
            // A failed request or an empty reply skips parsing, so parameters stays null and the
            // else branch reports (false, null).
            if (isSuccessful && !string.IsNullOrEmpty(wwwResponseText))
                parameters = NCommon.GetParameters(wwwResponseText);

            if (parameters != null && parameters.HasProperty("unwatched"))
            {
                // If the parsed reply holds unwatched=3, the single entry gets
                // UnwatchedNotifications 3 and the callback receives (true, that array).
                dtTV_DBNotSeenNotif[] not_seen = new dtTV_DBNotSeenNotif[1];
                not_seen[0].UnwatchedNotifications = parameters.ReadAndForceCast<int>("unwatched");

                if (mResponse != null)
                    mResponse(true, not_seen);
            }
            else
            {
                if (mResponse != null)
                    mResponse(false, null);
            }

        }


    }
}
