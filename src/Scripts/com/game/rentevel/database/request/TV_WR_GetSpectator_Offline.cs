/*
 * Fetches the list of spectators from a sheet and returns them as a dtTV_SpectatorData array in an
 * NDynamicObject, together with their count. The callback applies the same quote trimming and
 * empty-reply rule as the other offline requests. It then reads a "length" value and, for each
 * index, the keys name_i, lastname_i and access_code_i.
 */
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using Assets.Scripts.com.dravazo.framewok.utils;
using Scripts.com.game.trivia_engine.configuration;
using System;

namespace Scripts.com.game.rentevel.database.request
{
    public class TV_WR_GetSpectator_Offline : NGoogle_WR_SendGenericRequest
    {
        private System.Action<bool, NDynamicObject> mResponse;

        public TV_WR_GetSpectator_Offline(NGoogle_Spreadsheet spreadsheet, string sheet, System.Action<bool, NDynamicObject> response) : base(spreadsheet)
        {
            mResponse = response;

            string url      = mSpreadsheet.CreateCredentialUrl(sheet);
            string fullUrl  = url + "&action=TV_GetSpectators_Offline";
            PreInitialize(fullUrl, OnResponseCallback);
        }

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            // One enclosing quote is removed from each end, so a quoted x is parsed as x; an empty
            // result then counts as a failure.
            if (!string.IsNullOrEmpty(wwwResponseText) && wwwResponseText[0] == '"')
                wwwResponseText = wwwResponseText.Remove(0, 1);
            if(!string.IsNullOrEmpty(wwwResponseText) && wwwResponseText[wwwResponseText.Length-1] == '"')
                wwwResponseText = wwwResponseText.Remove(wwwResponseText.Length - 1, 1);
            isSuccessful = isSuccessful && !string.IsNullOrEmpty(wwwResponseText);

            if (isSuccessful)
            {
                var collected_data = new NDynamicObject();
                var parameters = NCommon.GetParameters(wwwResponseText);

                // The count sizes the array and bounds the loop; a length of 0 yields an empty
                // array and still reports success.
                int length = parameters.ReadAndForceCast<int>("length");
                dtTV_SpectatorData[] spectators = new dtTV_SpectatorData[length];
                for (int i = 0; i < length; i++)
                {
                    // Keys are numbered from 0: with a length of 2 the loop reads name_0,
                    // lastname_0 and access_code_0, then name_1, lastname_1 and access_code_1.
                    string i_string                 = i.ToString();
                    dtTV_SpectatorData spect_data;
                    spect_data.Name                 = parameters.ReadAndForceCast<string>("name_" + i_string);
                    spect_data.LastName             = parameters.ReadAndForceCast<string>("lastname_" + i_string);
                    spect_data.AccessCode           = parameters.ReadAndForceCast<string>("access_code_" + i_string);
                    spectators[i]                   = spect_data;
                }

                // The count is written as its own key as well as being the array's length; both
                // keys are set on every successful reply.
                collected_data.Write("length", length);
                collected_data.Write<dtTV_SpectatorData[]>("spectators", spectators);

                if (mResponse != null)
                    mResponse(true, collected_data);
            }
            else
            {
                if (mResponse != null)
                    mResponse(isSuccessful, null);
            }

        }


    }
}
