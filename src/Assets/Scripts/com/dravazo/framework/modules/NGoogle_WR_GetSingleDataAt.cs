/*
 * Reads one cell at a column and row and returns its text.
 */
using System;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;

namespace Assets.Scripts.com.dravazo.framework.modules
{
    public class NGoogle_WR_GetSingleDataAt : NGoogle_WR_SendGenericRequest
    {
        #region privateFields

        private Action<bool, string> mResponse;

        #endregion // privateFields

        #region constructor

        public NGoogle_WR_GetSingleDataAt(NGoogle_Spreadsheet spreadsheet, int column, int row, Action<bool, string> response)
            : base(spreadsheet)
        {
            mResponse = response;

            // The coordinates are sent exactly as given, with no offset applied here.
            string tempURL = mSpreadsheet.CredentialsUrl +
                                    "&column=" + column +
                                    "&row=" + row +
                                    "&action=GetSingleDataAt";

            PreInitialize(tempURL, OnResponseCallback);
        }

        #endregion // constructor

        #region privateMethods

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            // A successful body with a quote anywhere in it loses its first and last character, so
            // "\"abc\"" becomes abc; failure text is passed through unchanged as the value.
            if (isSuccessful && wwwResponseText.IndexOf('\"') != -1)
            {
                wwwResponseText = wwwResponseText.Substring(1, wwwResponseText.Length - 1);
                wwwResponseText = wwwResponseText.Substring(0, wwwResponseText.Length - 1);
            }

            if (mResponse != null)
                mResponse(isSuccessful, wwwResponseText);
        }

        #endregion // privateMethods

    }
}
