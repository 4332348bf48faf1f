using System;
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framework;
using Scripts.com.game.rentevel.database.game_data;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using UnityEngine;
using Scripts.com.game.trivia_engine.configuration;

namespace Scripts.com.game.rentevel.database.request
{
    public class TV_WR_GetGameData : NGoogle_WR_SendGenericRequest
    {
        private string mUsername;
        private Action<bool, NDynamicObject> mResponse;

        public TV_WR_GetGameData(NGoogle_Spreadsheet spreadsheet, string sheetName, string user_name, Action<bool, NDynamicObject> response) 
            : base(spreadsheet)
        {
            mUsername = user_name;
            mResponse = response;

            string url_credentials = mSpreadsheet.CreateCredentialUrl(sheetName);
            string _url = url_credentials + string.Format("&{0}{1}&{2}{3}", "user_name=",user_name,"action=", "TV_GetGameData");
            

            PreInitialize(_url, this.OnResponseCallback);
        }

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            if (isSuccessful)
            {
                NDynamicObject tvParameters = null;

                //Esto ocurre cuando el usuario jamás ha jugado.
                //A pesar de retornar non-success (lo que queremos), el callback entro en el OnResponseCallback,
                //implicando que el request fue un exito, pero el NDynamicObject instanciado a null
                try
                {
                    tvParameters = NCommon.GetParameters(wwwResponseText);
                }
                catch (Exception)
                {
                }
                
                bool success = false;

                if ((tvParameters != null) && (tvParameters.HasProperty("success")))
                {
                    success = tvParameters.Read<bool>("success");
                }

                // The service keeps one hex cell per spectrum ("gd_1".."gd_12"); they are read into
                // the user_game_data form that TV_DatabaseGameData.ParseGameDataFromDatabase reads.
                if (success && tvParameters.HasProperty("user_doctor"))
                {
                    dtTV_UserGameData userGameData = new dtTV_UserGameData();
                    userGameData.UserName = tvParameters.ReadAndForceCast<string>("user_doctor");
                    userGameData.TotalScore = tvParameters.ReadAndForceCast<int>("total_score");
                    userGameData.Spectrum_1 = TV_WR_GetUserData_Offline.ConvertRawGameDataToSpectrumData(tvParameters.ReadAndForceCast<string>("gd_1"));
                    userGameData.Spectrum_2 = TV_WR_GetUserData_Offline.ConvertRawGameDataToSpectrumData(tvParameters.ReadAndForceCast<string>("gd_2"));
                    userGameData.Spectrum_3 = TV_WR_GetUserData_Offline.ConvertRawGameDataToSpectrumData(tvParameters.ReadAndForceCast<string>("gd_3"));
                    userGameData.Spectrum_4 = TV_WR_GetUserData_Offline.ConvertRawGameDataToSpectrumData(tvParameters.ReadAndForceCast<string>("gd_4"));
                    userGameData.Spectrum_5 = TV_WR_GetUserData_Offline.ConvertRawGameDataToSpectrumData(tvParameters.ReadAndForceCast<string>("gd_5"));
                    userGameData.Spectrum_6 = TV_WR_GetUserData_Offline.ConvertRawGameDataToSpectrumData(tvParameters.ReadAndForceCast<string>("gd_6"));
                    userGameData.Spectrum_7 = TV_WR_GetUserData_Offline.ConvertRawGameDataToSpectrumData(tvParameters.ReadAndForceCast<string>("gd_7"));
                    userGameData.Spectrum_8 = TV_WR_GetUserData_Offline.ConvertRawGameDataToSpectrumData(tvParameters.ReadAndForceCast<string>("gd_8"));
                    userGameData.Spectrum_9 = TV_WR_GetUserData_Offline.ConvertRawGameDataToSpectrumData(tvParameters.ReadAndForceCast<string>("gd_9"));
                    userGameData.Spectrum_10 = TV_WR_GetUserData_Offline.ConvertRawGameDataToSpectrumData(tvParameters.ReadAndForceCast<string>("gd_10"));
                    userGameData.Spectrum_11 = TV_WR_GetUserData_Offline.ConvertRawGameDataToSpectrumData(tvParameters.ReadAndForceCast<string>("gd_11"));
                    userGameData.Spectrum_12 = TV_WR_GetUserData_Offline.ConvertRawGameDataToSpectrumData(tvParameters.ReadAndForceCast<string>("gd_12"));
                    tvParameters.Write<dtTV_UserGameData>("user_game_data", userGameData);
                }

                if (mResponse != null)
                {
                    if (tvParameters != null)
                    {
                        tvParameters.Write<string>("username", mUsername);
                    }
                    mResponse(isSuccessful, tvParameters);
                }                
            }
            else
            {
                WrapperReference.LogError(this.ToString() + "::OnResponseCallback> " + wwwResponseText);
                if (mResponse != null)
                {
                    mResponse(false, null);
                }
            }
        }
    }
}
