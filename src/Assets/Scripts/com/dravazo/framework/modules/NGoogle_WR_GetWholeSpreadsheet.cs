/*
 * Fetches every cell of the spreadsheet in one request and returns the rows as a string grid. The
 * grid is sized by the number of rows and the length of the first row.
 */
using System;
using LitJson;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;

namespace Assets.Scripts.com.dravazo.framework.modules
{
    public class NGoogle_WR_GetWholeSpreadsheet : NGoogle_WR_SendGenericRequest
    {

        #region privateFields

        private Action<bool, string[,]> mResponse;

        #endregion // privateFields

        #region constructor

        public NGoogle_WR_GetWholeSpreadsheet(NGoogle_Spreadsheet spreadsheet, Action<bool, string[,]> response)
            : base(spreadsheet)
        {
            mResponse = response;

            // Only the action is added to the credentials URL, so the range is left entirely to
            // the service.
            string tempURL = mSpreadsheet.CredentialsUrl + "&action=GetWholeSpreadsheet";

            PreInitialize(tempURL, OnResponseCallback);
        }

        #endregion // constructor

        #region privateMethods

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            string[,] result = null;

            // Text that does not parse as JSON, which includes any error or timeout message, gives
            // the caller false and a null grid.
            try
            {
                JsonData[] resultArray = JsonMapper.ToObject<JsonData[]>(wwwResponseText);

                result = ConvertJsonDataTableToStringBiArray(resultArray);

            }
            catch (Exception)
            {
                isSuccessful = false;
                WrapperReference.LogWarning("NGoogle_WR_GetWholeSpreadsheet::OnResponseCallback> Data error: ",
                            "could not parse retrieved data as json.");
            }

            if (mResponse != null)
                mResponse(isSuccessful, result);

        }

        #endregion privateMethods
    }
}
