/*
 * Builds a spreadsheet request for the TV_GetAllDoctors action and turns its reply into an
 * NDynamicObject holding "length" plus one dtTV_DBDoctors per index key, "0" to length-1. The
 * callback gets (true, result) only when both the transfer and the reply's "success" flag succeed;
 * every other outcome gives (false, null).
 */
using System;
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framework;
using Scripts.com.game.rentevel.database.game_data;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using UnityEngine;

namespace Scripts.com.game.rentevel.database.request
{
    public class TV_WR_GetAllDoctors : NGoogle_WR_SendGenericRequest
    {
        private Action<bool, NDynamicObject> mResponse;

        public TV_WR_GetAllDoctors(NGoogle_Spreadsheet spreadsheet, string sheet, Action<bool, NDynamicObject> response)
            : base(spreadsheet)
        {
            mResponse = response;

            string url_credentials = mSpreadsheet.CreateCredentialUrl(sheet);
            // Appends "&action=TV_GetAllDoctors" to the credential URL for the given sheet.
            string _url = url_credentials + string.Format("&{0}{1}", "action=", "TV_GetAllDoctors");
            

            // Hands the URL and the parsing callback to the base request.
            PreInitialize(_url, this.OnResponseCallback);
        }

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            if (isSuccessful)
            {
                NDynamicObject tvDoctorResult = null;
                NDynamicObject tvParameters = NCommon.GetParameters(wwwResponseText);
                bool success = tvParameters.Read<bool>("success");

                if (success)
                {
                    // Numbers come back as floats and are truncated to int: 3.0 gives 3 rows.
                    int length = (int)tvParameters.Read<float>("length");
                    tvDoctorResult = new NDynamicObject();
                    tvDoctorResult.Write("length", length);

                    for (int i = 0; i < length; ++i)
                    {
                        dtTV_DBDoctors tvDBDoctor;
                        // Each row's fields sit under keys suffixed with its index, such as
                        // "name_0" and "username_0".
                        tvDBDoctor.Id                       = (int)tvParameters.Read<float>("id_" + i);
                        tvDBDoctor.Name                     = tvParameters.Read<string>("name_" + i);
                        tvDBDoctor.LastName                 = tvParameters.Read<string>("lastname_" + i);
                        tvDBDoctor.UserName                 = tvParameters.Read<string>("username_" + i);
                        tvDBDoctor.UserCategory             = tvParameters.Read<string>("data_userCategory_" + i);
                        tvDBDoctor.UserSpeciality           = tvParameters.Read<string>("data_speciality_" + i);

                        // Rows are stored under the index as a string, the same "0", "1" key
                        // scheme that is read back with Read<T>(i.ToString()).
                        tvDoctorResult.Write(i.ToString(), tvDBDoctor);
                    }

                    if (mResponse != null)
                    {
                        mResponse(true, tvDoctorResult);
                    }
                }
                else
                {
                    if (mResponse != null)
                    {
                        mResponse(false, null);
                    }
                }
            }
            else
            {
                if (mResponse != null)
                {
                    // isSuccessful is false on this branch, so this is the same (false, null) as
                    // the branch above.
                    mResponse(isSuccessful, null);
                }
            }
        }
    }
}
