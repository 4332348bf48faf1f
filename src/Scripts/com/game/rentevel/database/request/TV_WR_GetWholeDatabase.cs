/*
 * Downloads five tables in one request and loads them into the shared NPersistence_General
 * instance. The reply is a JSON array whose elements are handed, by position, to the persistence
 * parse methods. The filled persistence object is then returned to the caller under
 * "persistence_data".
 */
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using Assets.Scripts.com.dravazo.framewok.utils;
using LitJson;
using Scripts.com.game.rentevel.persistence;
using System;

namespace Scripts.com.game.rentevel.database.request
{
    public class TV_WR_GetWholeDatabase : NGoogle_WR_SendGenericRequest
    {
        private System.Action<bool, NDynamicObject> mResponse;

        public TV_WR_GetWholeDatabase(NGoogle_Spreadsheet spreadsheet, System.Action<bool, NDynamicObject> response) : base(spreadsheet)
        {
            mResponse = response;

            string url      = mSpreadsheet.CreateCredentialUrl("configuracion");
            string fullUrl  = url + "&action=TV_GetWholeDatabase";
            PreInitialize(fullUrl, OnResponseCallback);
        }

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            if (isSuccessful)
            {
                JsonData[] rootData             = JsonMapper.ToObject<JsonData[]>(wwwResponseText);

                // The parse calls write into the shared Instance, so the loaded data is reachable
                // through it as well as through the callback payload.
                NPersistence_General persistence = NPersistence_General.Instance;

                // The order is fixed: element 0 is the configuration, 1 the doctors, 2 the
                // spectators, 3 the users and 4 the spectrums; a reply with fewer than five
                // elements throws on indexing before the callback runs.
                persistence.Parse_InitialConfiguration(rootData[0]);
                persistence.Parse_Doctors(rootData[1]);
                persistence.Parse_Spectators(rootData[2]);
                persistence.Parse_Users(rootData[3]);
                persistence.Parse_Spectrums(rootData[4]);

                var collected_data = new NDynamicObject();
                collected_data.Write<NPersistence_General>("persistence_data", persistence);

                

                if (mResponse != null)
                    mResponse(isSuccessful, collected_data);
            }
            else
            {
                if (mResponse != null)
                    mResponse(isSuccessful, null);
            }

        }


    }
}
