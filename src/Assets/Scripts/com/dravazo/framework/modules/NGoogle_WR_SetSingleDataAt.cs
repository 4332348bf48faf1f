/*
 * Writes one string into a single cell and reports whether the transport succeeded.
 */
using System;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;

namespace Assets.Scripts.com.dravazo.framework.modules
{
    public class NGoogle_WR_SetSingleDataAt : NGoogle_WR_SendGenericRequest
    {
        #region privateFields

        private Action<bool> mResponse;

        #endregion // privateFields

        #region constructor

        public NGoogle_WR_SetSingleDataAt(NGoogle_Spreadsheet spreadsheet, int column, int row, string value, Action<bool> response)
            : base(spreadsheet)
        {
            mResponse = response;

            // value must not be null, because EscapeDataString throws ArgumentNullException on it,
            // unlike the other requests, which substitute an empty string.
            value = Uri.EscapeDataString(value); // transform spaces and reserved characters to their URL equivalent characters

            // A value of "a b" goes out as &value=a%20b.
            string tempURL = mSpreadsheet.CredentialsUrl +
                                    "&column=" + column +
                                    "&row=" + row +
                                    "&value=" + value +
                                    "&action=SetSingleDataAt";

            PreInitialize(tempURL, OnResponseCallback);
        }

        #endregion // constructor

        #region privateMethods

        /// <summary>
        /// Success means the download finished without error; the service's reply text is ignored.
        /// </summary>
        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            if (mResponse != null)
                mResponse(isSuccessful);
        }

        #endregion // privateMethods

    }
}
