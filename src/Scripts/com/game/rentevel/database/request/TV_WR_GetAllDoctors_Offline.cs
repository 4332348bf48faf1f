/*
 * Requests the TV_GetAllDoctors_Offline action and parses the reply into an NDynamicObject holding
 * "length" and a dtTV_UserData array under "doctors". The reply text loses one surrounding double
 * quote at each end before parsing. An empty body counts as failure even if the transfer worked.
 * Unlike the online doctor request, no "success" flag is read: the callback gets (true, result)
 * for any non-empty reply and (false, null) otherwise.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framework;
using Scripts.com.game.rentevel.database.game_data;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using UnityEngine;
using Scripts.com.game.trivia_engine.configuration;
using Scripts.com.game.rentevel.data;

namespace Scripts.com.game.rentevel.database.request
{
    /// <summary>
    /// Solicita todos los doctores que estén definidos dentro de la sheet correspondiente
    /// </summary>
    public class TV_WR_GetAllDoctors_Offline : NGoogle_WR_SendGenericRequest
    {
        private Action<bool, NDynamicObject> mResponse;

        public TV_WR_GetAllDoctors_Offline(NGoogle_Spreadsheet spreadsheet, string sheet, Action<bool, NDynamicObject> response)
            : base(spreadsheet)
        {
            mResponse = response;

            string url_credentials = mSpreadsheet.CreateCredentialUrl(sheet);
            string _url = url_credentials + string.Format("&{0}{1}", "action=", "TV_GetAllDoctors_Offline");


            PreInitialize(_url, this.OnResponseCallback);
        }

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            // Strips at most one leading and one trailing quote, so a reply of a=1 wrapped in
            // quotes becomes plain a=1.
            if (!string.IsNullOrEmpty(wwwResponseText) && wwwResponseText[0] == '"')
            {
                wwwResponseText = wwwResponseText.Remove(0, 1);
            }

            if (!string.IsNullOrEmpty(wwwResponseText) && wwwResponseText[wwwResponseText.Length - 1] == '"')
            {
                wwwResponseText = wwwResponseText.Remove(wwwResponseText.Length - 1, 1);
            }
            // A reply that was only quotes, or empty, is turned into failure here.
            isSuccessful = isSuccessful && !string.IsNullOrEmpty(wwwResponseText);

            if (isSuccessful)
            {
                NDynamicObject tvDoctorResult = null;
                NDynamicObject tvParameters = NCommon.GetParameters(wwwResponseText);

                // The row count is read as a float and truncated, and it also sizes the doctors
                // array.
                int length = (int)tvParameters.ReadAndForceCast<float>("length");
                tvDoctorResult = new NDynamicObject();
                tvDoctorResult.Write("length", length);

                dtTV_UserData[] doctors = new dtTV_UserData[length];

                for (int i = 0; i < length; ++i)
                {
                    string _index = i.ToString();
                    dtTV_UserData tvUserData;
                    // Every field of row i sits under a key ending in its index, such as
                    // "ud_name_0".
                    tvUserData.IdDoctor = tvParameters.ReadAndForceCast<int>("ud_id_doctor_" + _index);
                    tvUserData.Name = tvParameters.ReadAndForceCast<string>("ud_name_" + _index);
                    tvUserData.LastName = tvParameters.ReadAndForceCast<string>("ud_last_name_" + _index);
                    tvUserData.Speciality = tvParameters.ReadAndForceCast<string>("ud_speciality_" + _index);
                    tvUserData.UserName = tvParameters.ReadAndForceCast<string>("ud_userName_" + _index);
                    tvUserData.Password = tvParameters.ReadAndForceCast<string>("ud_password_" + _index);
                    tvUserData.Email_1 = tvParameters.ReadAndForceCast<string>("ud_email1_" + _index);
                    tvUserData.Email_2 = tvParameters.ReadAndForceCast<string>("ud_email2_" + _index);
                    tvUserData.Email_3 = tvParameters.ReadAndForceCast<string>("ud_email3_" + _index);
                    tvUserData.Email_4 = tvParameters.ReadAndForceCast<string>("ud_email4_" + _index);
                    tvUserData.UserCategory = tvParameters.ReadAndForceCast<string>("user_category_" + _index);
                    // Sex is matched case-insensitively through ToLower: "M" or "m" gives Male,
                    // "F" or "f" gives Female, and any other text gives Undefined.
                    string auxSex = tvParameters.ReadAndForceCast<string>("sex_" + _index).ToLower();
                    switch (auxSex)
                    {
                        case "m": tvUserData.Sex = EnumTV_UserSex.Male; break;
                        case "f": tvUserData.Sex = EnumTV_UserSex.Female; break;
                        default: tvUserData.Sex = EnumTV_UserSex.Undefined; break;
                    }

                    doctors[i] = tvUserData;
                }

                // The whole array goes under one "doctors" key, not one key per row as in
                // TV_WR_GetAllDoctors.
                tvDoctorResult.Write("doctors", doctors);

                if (mResponse != null)
                {
                    mResponse(true, tvDoctorResult);
                }
            }
            else
            {
                if (mResponse != null)
                {
                    // isSuccessful is false on this branch, so the callback always receives
                    // (false, null).
                    mResponse(isSuccessful, null);
                }
            }
        }
    }
}
