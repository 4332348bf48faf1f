/*
 * Requests notifications for a doctor from the "notificaciones" sheet and parses the reply into
 * named parameters. It rebuilds an array of dtTV_DBNotification from a length value and
 * index-suffixed keys, then passes the array to the callback. A failed or empty reply, or one
 * without length, gives the callback (false, null).
 */
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.game.scenes;
using Scripts.com.game.rentevel.database.game_data;
using System;

namespace Scripts.com.game.rentevel.database.request
{
    /// <summary>
    /// Loads the doctor's notifications from the "notificaciones" sheet, newest first and at most
    /// max_count, as flat numbered keys (id_0, description_0, type_0, seen_0, ...).
    /// </summary>
    public class TV_WR_GetNotificationsByDoctor : NGoogle_WR_SendGenericRequest
    {
        private System.Action<bool, dtTV_DBNotification[]> mResponse;

        public TV_WR_GetNotificationsByDoctor(NGoogle_Spreadsheet spreadsheet, int id_doctor, int max_count, System.Action<bool, dtTV_DBNotification[]> response) : base(spreadsheet)
        {
            mResponse = response;

            string url = mSpreadsheet.CreateCredentialUrl("notificaciones");
            string fullUrl = url + "&id_doctor=" + id_doctor + "&max_count=" + max_count + "&action=TV_GetNotificationsByDoctor";
            PreInitialize(fullUrl, OnResponseCallback);
        }

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            NDynamicObject parameters = null;
            if (isSuccessful && !string.IsNullOrEmpty(wwwResponseText))
                parameters = NCommon.GetParameters(wwwResponseText);

            if (parameters != null && parameters.HasProperty("length"))
            {
                int length = parameters.ReadAndForceCast<int>("length");
                // The array size comes from the reply's length, not from max_count. With length 2
                // the loop reads id_0, description_0, type_0 and seen_0, then the same keys with
                // suffix _1. Length 0 yields an empty array and still reports success.
                dtTV_DBNotification[] notifications = new dtTV_DBNotification[length];
                for (int i = 0; i < length; i++)
                {
                    string i_string                 = i.ToString();
                    // This local is used without new, which compiles only because
                    // dtTV_DBNotification is a struct whose fields are each assigned below before
                    // the copy into the array.
                    dtTV_DBNotification notification;
                    notification.IdNotification     = parameters.ReadAndForceCast<int>("id_" + i_string);
                    notification.Description        = parameters.ReadAndForceCast<string>("description_" + i_string);
                    // The int is cast straight to NEnum_NotificationType, so a number with no
                    // named member still passes through as that enum value.
                    notification.Type               = (NEnum_NotificationType)parameters.ReadAndForceCast<int>("type_" + i_string);
                    notification.IsSeen             = parameters.ReadAndForceCast<bool>("seen_" + i_string);
                    notifications[i]                = notification;
                }

                if (mResponse != null)
                    mResponse(true, notifications);
            }
            else
            {
                if (mResponse != null)
                    mResponse(false, null);
            }

        }


    }
}
