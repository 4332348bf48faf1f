/*
 * Asks the web service whether a spreadsheet id, default sheet name and password are valid, and
 * reports the answer as a single flag. Unlike the other requests, it builds the whole query from
 * the package's service URL instead of the spreadsheet's credentials URL.
 */
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using System;

namespace Assets.Scripts.com.dravazo.framework.modules
{
    public class NGoogle_WR_ValidateCredentials : NGoogle_WR_SendGenericRequest
    {
        #region privateFields

        private Action<bool> mResponse;

        #endregion // privateFields

        #region constructor

        public NGoogle_WR_ValidateCredentials(NGoogle_Spreadsheet spreadsheet, string spreadsheetId, string defaultSheetName, string password, Action<bool> response)
            : base(spreadsheet)
        {
            mResponse = response;

            // beware this credentails are not storageable, so its better not to expose it here

            string tempURL = mPackage.WebServiceUrl +
                                "?ssid=" + Uri.EscapeDataString(spreadsheetId ?? string.Empty) +
                                "&sheet=" + Uri.EscapeDataString(defaultSheetName ?? string.Empty) +
                                "&pass=" + Uri.EscapeDataString(password ?? string.Empty) +
                                "&action=ValidateCredentials";

            // The finished query is the service URL followed by ssid, sheet, pass and
            // action=ValidateCredentials, with null parts sent as empty values.
            PreInitialize(tempURL, OnResponseCallback);
        }

        #endregion // constructor

        #region privateMethods

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            bool result = false;
            // The transport flag is not consulted: error or timeout text does not parse as a bool,
            // so it reaches the generic error log and the caller gets false.
            bool parsedCorrectly = bool.TryParse(wwwResponseText, out result);

            if (parsedCorrectly)
            {
                if (!result)
                {
                    result = false;
                    WrapperReference.LogWarning("NGoogle_WR_ValidateCredentials::OnResponseCallback> Incorrect userName or password",
                                ", try log in again.");
                }
                else
                {
                    WrapperReference.Log("NGoogle_WR_ValidateCredentials::OnResponseCallback> Connected succesfully!.");
                }
            }
            else
            {
                WrapperReference.Log("NGoogle_WR_ValidateCredentials::OnResponseCallback> A error occured.");
            }

            if (mResponse != null)
                mResponse(result);
        }

        #endregion privateMethods
    }
}
