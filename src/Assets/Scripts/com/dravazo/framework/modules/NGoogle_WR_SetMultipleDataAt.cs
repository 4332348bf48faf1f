/*
 * Writes a block of cells in one request, encoding each cell of the supplied grid as its own query
 * parameter and reporting only whether the transport succeeded.
 */
using System;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;

namespace Assets.Scripts.com.dravazo.framework.modules
{
    public class NGoogle_WR_SetMultipleDataAt : NGoogle_WR_SendGenericRequest
    {
        #region privateFields

        private Action<bool> mResponse;

        #endregion // privateFields

        #region constructor

        public NGoogle_WR_SetMultipleDataAt(NGoogle_Spreadsheet spreadsheet, int column, int row, int columnCount, int rowCount, string[,] data, Action<bool> response)
            : base(spreadsheet)
        {
            mResponse = response;

            string contenido = string.Empty;

            // data is indexed [row, column] and must hold at least rowCount by columnCount cells.
            // Keys use block-relative indices, so a block two columns wide and one row high
            // holding x and y adds &c0r0=x&c1r0=y.
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < columnCount; j++)
                {
                    // Null cells are sent as empty values.
                    contenido += "&c" + j + "r" + i + "=" + Uri.EscapeDataString(data[i, j] ?? string.Empty);
                }
            }

            string tempURL = mSpreadsheet.CredentialsUrl +
                                    "&column=" + column +
                                    "&row=" + row +
                                    "&numColumns=" + columnCount +
                                    "&numRows=" + rowCount +
                                    contenido +
                                    "&action=SetMultipleDataAt";

            PreInitialize(tempURL, OnResponseCallback);
        }

        #endregion // constructor

        #region privateMethods

        /// <summary>
        /// Only the success flag reaches the caller; the body text is not checked for a result.
        /// </summary>
        private void OnResponseCallback(bool isSuccessful, string wwwResponseText)
        {
            if (isSuccessful && wwwResponseText.IndexOf('\"') != -1)
            {
                wwwResponseText = wwwResponseText.Substring(1, wwwResponseText.Length - 1);
                wwwResponseText = wwwResponseText.Substring(0, wwwResponseText.Length - 1);
            }

            if (mResponse != null)
                mResponse(isSuccessful);
        }

        #endregion // privateMethods

    }
}
