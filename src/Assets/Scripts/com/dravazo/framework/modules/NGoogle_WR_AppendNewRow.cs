/*
 * Queues an append of one row to the spreadsheet, sending each value as a numbered query parameter
 * and reporting back whether the service answered with true.
 */
using System;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using Assets.Scripts.com.dravazo.framewok.core;

namespace Assets.Scripts.com.dravazo.framework.modules
{
    public class NGoogle_WR_AppendNewRow : NGoogle_WR_SendGenericRequest
    {

        #region privateFields

        private Action<bool> mResponse;

        #endregion // privateFields

        #region constructor

        public NGoogle_WR_AppendNewRow(NGoogle_Spreadsheet spreadsheet, Action<bool> response, params string[] parameters)
            : base(spreadsheet)
        {
            mResponse = response;

            // For the values "a b" and null this adds
            // &count=2&value0=a%20b&value1=&action=AppendNewRow after the credentials URL.
            string tempURL = mSpreadsheet.CredentialsUrl + "&count=" + parameters.Length;

            for (int i = 0; i < parameters.Length; i++)
            {
                tempURL += "&value" + i + "=" + Uri.EscapeDataString(parameters[i] ?? string.Empty);
            }

            tempURL += "&action=AppendNewRow";

            PreInitialize(tempURL, OnResponseCallback);
        }

        #endregion // constructor

        #region privateMethods

        private void OnResponseCallback(bool isSuccessful, string response)
        {
            bool result = false;
            // The transport flag is ignored: error or timeout text fails to parse, so the caller
            // gets false and that text is logged.
            bool parsedCorrectly = bool.TryParse(response, out result);

            if (!parsedCorrectly)
                WrapperReference.LogWarning("NGoogle_WR_AppendNewRow::OnResponseCallback> ", response);

            if (mResponse != null)
                mResponse(result);
        }

        #endregion // privateMethods

    }
}
