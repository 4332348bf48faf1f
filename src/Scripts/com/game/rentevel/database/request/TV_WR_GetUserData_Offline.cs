/*
 * Looks up one user's saved game data and, when it is present, returns it in an NDynamicObject
 * under "user_data". The constructor sends the user name with the offline action to the "usuario"
 * sheet's credential URL. The callback trims enclosing quotes and treats an empty reply as a
 * failure. It builds a dtTV_UserGameData only when the reply contains the user_doctor key.
 * ReadUserGameData fills that struct from the score and the twelve gd_ cells, each turned into a
 * dtTV_DBSpectrum by ConvertRawGameDataToSpectrumData.
 */
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using Assets.Scripts.com.dravazo.framewok.utils;
using LitJson;
using Scripts.com.game.rentevel.database.game_data;
using Scripts.com.game.rentevel.persistence;
using Scripts.com.game.trivia_engine.configuration;
using System;

namespace Scripts.com.game.rentevel.database.request
{
    public class TV_WR_GetUserData_Offline : NGoogle_WR_SendGenericRequest
    {
        /// <summary>
        /// Used only to build the URL; the callback does not compare it with the reply.
        /// </summary>
        private string mUserName;
        private System.Action<bool, NDynamicObject> mResponse;

        public TV_WR_GetUserData_Offline(NGoogle_Spreadsheet spreadsheet, string user_name, System.Action<bool, NDynamicObject> response) : base(spreadsheet)
        {
            mUserName    = user_name;
            mResponse   = response;

            string url = mSpreadsheet.CreateCredentialUrl("usuario");
            string fullUrl = url + "&user_name=" + mUserName + "&action=TV_GetUserData_Offline";
            PreInitialize(fullUrl, OnResponseCallback);
        }

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            // Same quote trimming as the other offline requests; a quoted empty reply ends up
            // empty and fails.
            if (!string.IsNullOrEmpty(wwwResponseText) && wwwResponseText[0] == '"')
                wwwResponseText = wwwResponseText.Remove(0, 1);
            if (!string.IsNullOrEmpty(wwwResponseText) && wwwResponseText[wwwResponseText.Length-1] == '"')
                wwwResponseText = wwwResponseText.Remove(wwwResponseText.Length - 1, 1);
            isSuccessful = isSuccessful && !string.IsNullOrEmpty(wwwResponseText);

            if (isSuccessful)
            {
                var collected_data = new NDynamicObject();
                var parameters = NCommon.GetParameters(wwwResponseText);

                // A reply without user_doctor still reports success, but with an empty payload, so
                // callers must check for the "user_data" key rather than relying on the flag.
                if (parameters.HasProperty("user_doctor"))
                {
                    collected_data.Write<dtTV_UserGameData>("user_data", ReadUserGameData(parameters));
                }

                if (mResponse != null)
                    mResponse(true, collected_data);
            }
            else
            {
                if (mResponse != null)
                    mResponse(isSuccessful, null);
            }

        }

        /// <summary>
        /// Reads a user row's total score and twelve spectrum cells; TV_WR_GetGameData reads the
        /// same reply columns.
        /// </summary>
        internal static dtTV_UserGameData ReadUserGameData(NDynamicObject parameters)
        {
            dtTV_UserGameData user_gdata;
            // Starting from new gives every field its default before the reads below.
            user_gdata              = new dtTV_UserGameData();
            user_gdata.UserName     = parameters.ReadAndForceCast<string>("user_doctor");
            user_gdata.TotalScore   = parameters.ReadAndForceCast<int>("total_score");
            // Each gd_ cell maps to the spectrum field with the same number, from gd_1 to
            // Spectrum_1 through gd_12 to Spectrum_12.
            user_gdata.Spectrum_1   = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_1"));
            user_gdata.Spectrum_2   = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_2"));
            user_gdata.Spectrum_3   = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_3"));
            user_gdata.Spectrum_4   = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_4"));
            user_gdata.Spectrum_5   = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_5"));
            user_gdata.Spectrum_6   = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_6"));
            user_gdata.Spectrum_7   = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_7"));
            user_gdata.Spectrum_8   = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_8"));
            user_gdata.Spectrum_9   = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_9"));
            user_gdata.Spectrum_10  = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_10"));
            user_gdata.Spectrum_11  = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_11"));
            user_gdata.Spectrum_12  = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_12"));

            return user_gdata;
        }

        /// <summary>
        /// An empty cell gives dtTV_DBSpectrum.Empty without calling the marshaller; any other text
        /// is decoded as hex into bytes, and those bytes are read as the struct.
        /// </summary>
        private static dtTV_DBSpectrum ConvertRawGameDataToSpectrumData(string game_data_hex)
        {
            dtTV_DBSpectrum spectrum = dtTV_DBSpectrum.Empty;
            if (game_data_hex.Length > 0)
            {
                byte[] rawData = NCommon.HexaStringToByteArray(game_data_hex);
                // The byte array must match dtTV_DBSpectrum's marshalled layout, since the struct
                // is read directly from it.
                spectrum = NMarshalCommon.GetStructFromByteArray<dtTV_DBSpectrum>(rawData);
            }

            return spectrum;
        }


    }
}
