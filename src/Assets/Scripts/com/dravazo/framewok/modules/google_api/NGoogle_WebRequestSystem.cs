/*
 * Keeps a list of spreadsheet web requests and drives them over time. Each request method builds
 * one request object, whose constructor already starts its download, and appends it to the list.
 * Update then advances every unfinished request with the elapsed time. A request that has
 * delivered its result marks itself and is freed and removed on the following Update. Several
 * requests can be in flight at once, and results reach the caller only through the callbacks
 * passed in.
 */
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framewok.core;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.com.dravazo.framewok.modules.google_api
{
    /// <summary>
    /// The queue/stack full of requests that need to be attended.
    /// The package will supply the data and the url format, and will determine
    /// the response when the query is done.
    /// </summary>
    public class NGoogle_WebRequestSystem
    {
        private NGoogleApiPackage mPackage;
        /// <summary>
        /// Requests in the order they were added, both running and finished but not yet freed;
        /// Update removes entries in place by index.
        /// </summary>
        private List<NGoogle_WR_SendGenericRequest> mRequests;

        public NGoogle_WebRequestSystem(NGoogleApiPackage package)
        {
            mPackage = package;
            mRequests = new List<NGoogle_WR_SendGenericRequest>();
        }

        public NGoogleApiPackage Package { get { return mPackage; } }

        public void ValidateCredentials(NGoogle_Spreadsheet spreadsheet, string spreadsheetId, string defaultSheetName, string password, Action<bool> callback)
        {
            NGoogle_WR_ValidateCredentials newRequest = new NGoogle_WR_ValidateCredentials(spreadsheet, spreadsheetId, defaultSheetName, password, callback);
            mRequests.Add(newRequest);
        }

        public void SignIn(NGoogle_Spreadsheet spreadsheet, string sheetName, string userName, string password, Action<string, bool> onSignedIn)
        {
            NGoogle_WR_SignIn newRequest = new NGoogle_WR_SignIn(spreadsheet, sheetName, userName, password, onSignedIn);
            mRequests.Add(newRequest);
        }

        public void GetWholeSpreadsheet(NGoogle_Spreadsheet spreadsheet, Action<bool, string[,]> callback)
        {
            NGoogle_WR_GetWholeSpreadsheet newRequest = new NGoogle_WR_GetWholeSpreadsheet(spreadsheet, callback);
            mRequests.Add(newRequest);
        }

        public void AppendNewRow(NGoogle_Spreadsheet spreadsheet, Action<bool> callback, params string[] parameters)
        {
            NGoogle_WR_AppendNewRow newRequest = new NGoogle_WR_AppendNewRow(spreadsheet, callback, parameters);
            mRequests.Add(newRequest);
        }

        public void GetSingleDataAt(NGoogle_Spreadsheet spreadsheet, int column, int row, Action<bool, string> callback)
        {
            NGoogle_WR_GetSingleDataAt newRequest = new NGoogle_WR_GetSingleDataAt(spreadsheet, column, row, callback);
            mRequests.Add(newRequest);
        }

        public void GetMultipleDataAt(NGoogle_Spreadsheet spreadsheet, int column, int row, int columnCount, int rowCount, Action<bool, string[,]> callback)
        {
            NGoogle_WR_GetMultipleDataAt newRequest = new NGoogle_WR_GetMultipleDataAt(spreadsheet, column, row, columnCount, rowCount, callback);
            mRequests.Add(newRequest);
        }

        public void SetSingleDataAt(NGoogle_Spreadsheet spreadsheet, int column, int row, string value, Action<bool> callback)
        {
            NGoogle_WR_SetSingleDataAt newRequest = new NGoogle_WR_SetSingleDataAt(spreadsheet, column, row, value, callback);
            mRequests.Add(newRequest);
        }

        public void SetMultipleDataAt(NGoogle_Spreadsheet spreadsheet, int column, int row, int columnCount, int rowCount, string[,] data, Action<bool> callback)
        {
            NGoogle_WR_SetMultipleDataAt newRequest = new NGoogle_WR_SetMultipleDataAt(spreadsheet, column, row, columnCount, rowCount, data, callback);
            mRequests.Add(newRequest);
        }

        /// <summary>
        /// The caller's request is polled and freed like the built-in ones; adding the same
        /// instance twice makes it advance twice per Update, which halves its effective timeout.
        /// </summary>
        public void CustomRequestToBD(NGoogle_WR_SendGenericRequest request)
        {
            mRequests.Add(request);
        }

        /// <summary>
        /// Nothing completes unless this is called repeatedly, since a request only checks its
        /// download inside its own Update.
        /// </summary>
        public void Update(float dt)
        {
            for(int i = 0; i < mRequests.Count; i++)
            {
                NGoogle_WR_SendGenericRequest request = mRequests[i];
                if (!request.IsWaitingDelete)
                {
                    request.Update(dt);
                }
                else
                {
                    // A request flagged on an earlier call is released here, after its callback
                    // has already run.
                    request.Free();
                    request = null;

                    mRequests.RemoveAt(i);

                    // Stepping back stops the loop from skipping the element that RemoveAt shifts
                    // into slot i: with A, B, C and A finished, B moves to index 0 and is visited
                    // next.
                    i--;
                }
            }
        }

        /// <summary>
        /// Clears the queue without running any callbacks and leaves the list null, so any request
        /// method or Update called afterwards throws NullReferenceException.
        /// </summary>
        public void Free()
        {
            mRequests.Clear();
            mRequests = null;
        }

    }
}
