/*
 * Checks a spectator access code against a sheet and, when the reply's success flag is true,
 * returns the whole parsed reply to the caller. A failed request, an empty reply or a false flag
 * each reach the caller as false with a null payload.
 */
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using Assets.Scripts.com.dravazo.framewok.utils;
using System;

namespace Scripts.com.game.rentevel.database.request
{
    public class TV_WR_SpectatorLogin : NGoogle_WR_SendGenericRequest
    {
        private System.Action<bool, NDynamicObject> mResponse;

        public TV_WR_SpectatorLogin(NGoogle_Spreadsheet spreadsheet, string sheet, string access_code, System.Action<bool, NDynamicObject> response) : base(spreadsheet)
        {
            mResponse = response;

            string url = mSpreadsheet.CreateCredentialUrl(sheet);

            string fullUrl = url + "&access_code=" + access_code + "&action=TV_LoginSpectator";
            PreInitialize(fullUrl, OnResponseCallback);
        }

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            // An empty reply is treated as a failed request; unlike the offline requests, no
            // enclosing quotes are trimmed first.
            isSuccessful = isSuccessful && !string.IsNullOrEmpty(wwwResponseText);

            if (isSuccessful)
            {
                NDynamicObject parameters = NCommon.GetParameters(wwwResponseText);
                bool login_success = parameters.Read<bool>("success");

                if (login_success)
                {
                    if (mResponse != null)
                        mResponse(true, parameters);
                }
                else
                {
                    if (mResponse != null)
                        mResponse(false, null);
                }
                    
            }
            else
            {
                if (mResponse != null)
                    mResponse(isSuccessful, null);
            }

        }


    }
}
