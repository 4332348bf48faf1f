/*
 * Reads a rectangular block of cells, given by a starting column and row and a column and row
 * count. It returns the block as a row-major string grid parsed from the JSON array of rows the
 * service sends back.
 */
using System;
using LitJson;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using Assets.Scripts.com.dravazo.framewok.core;

namespace Assets.Scripts.com.dravazo.framework.modules
{
    public class NGoogle_WR_GetMultipleDataAt : NGoogle_WR_SendGenericRequest
    {
        #region privateFields

        private Action<bool, string[,]> mResponse;

        #endregion // privateFields

        #region constructor

        public NGoogle_WR_GetMultipleDataAt(NGoogle_Spreadsheet spreadsheet, int column, int row, int columnCount, int rowCount, Action<bool, string[,]> response)
            : base(spreadsheet)
        {
            mResponse = response;

            // For column 2, row 3 and a block four columns wide and one row high, the query adds
            // &column=2&row=3&numColumns=4&numRows=1.
            string tempURL = mSpreadsheet.CredentialsUrl +
                                    "&column=" + column +
                                    "&row=" + row +
                                    "&numColumns=" + columnCount +
                                    "&numRows=" + rowCount +
                                    "&action=GetMultipleDataAt";

            PreInitialize(tempURL, OnResponseCallback);
        }

        #endregion // constructor

        #region privateMethods

        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            string[,] result = null;

            // Any parse failure, including error or timeout text from the base class, becomes
            // success false with a null grid; a successful transport with an empty JSON array
            // yields success true and a null grid.
            try
            {
                JsonData[] resultArray = JsonMapper.ToObject<JsonData[]>(wwwResponseText);

                result = ConvertJsonDataTableToStringBiArray(resultArray);

            }
            catch (Exception)
            {
                isSuccessful = false;
                WrapperReference.LogWarning("NGoogle_WR_GetMultipleDataAt::OnResponseCallback> Data error: ",
                            "could not parse retrieved data as json.");
            }

            if (mResponse != null)
                mResponse(isSuccessful, result);
        }

        #endregion // privateMethods
    }
}
