/*
 * Base for one spreadsheet query. A subclass constructor builds the full URL and calls
 * PreInitialize, which starts the WWW download. The owning queue then calls Update until the
 * download finishes, fails or times out. Each of those outcomes goes through OnInternalResponse,
 * which marks the request for deletion and passes a success flag with the body or error text to
 * the subclass callback. The queue calls Free afterwards.
 */
using System;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using UnityEngine;
using LitJson;
using Assets.Scripts.com.dravazo.framewok.core;

namespace Assets.Scripts.com.dravazo.framework.modules
{
    /// <summary>
    /// The most basic class or item that rules the querrys to the spread sheet.
    /// To have this class abstract would be amazing, but since this must work on the
    /// Unity IDE as well, it should just be virtual.
    /// </summary>
    public class NGoogle_WR_SendGenericRequest
    {
        /// <summary>
        /// In the units of dt; with dt of 0.02 a request gives up after 400 Update calls.
        /// </summary>
        protected const float MaxWaitTime = 8f;

        // protected fields
        protected string mURL;
        protected bool mTimedOut;
        protected bool mIsWaitingDelete;
        protected float mElapsedTimed;
        protected Action<bool, string> mResponseCallback;
        protected WWW mWWWRequest;
        protected NGoogleApiPackage mPackage;
        protected NGoogle_Spreadsheet mSpreadsheet;
        protected NGoogle_WebRequestSystem mWebRequestSystem;

        // base methods
        public NGoogle_WR_SendGenericRequest(NGoogle_Spreadsheet spreadsheet)
        {
            mSpreadsheet = spreadsheet;
            mPackage = mSpreadsheet.Package;
            mWebRequestSystem = mPackage.WebRequestSystem;

            mElapsedTimed = 0f;
            mTimedOut = false;
            mIsWaitingDelete = false;
        }

        public bool IsWaitingDelete { get { return mIsWaitingDelete; } }

        // virtual methods
        protected virtual void PreInitialize(string url, Action<bool, string> responseCallback)
        {
            mURL = url;
            mResponseCallback = responseCallback;

            // Creating the WWW starts the download at once, before the request is queued; only
            // time passed to Update counts toward the timeout.
            mWWWRequest = new WWW(mURL);
        }

        protected virtual void OnInternalResponse(bool isSuccesfull, string result)
        {
            mIsWaitingDelete = true;

            if (mResponseCallback != null)
                mResponseCallback(isSuccesfull, result);
        }

        public virtual void Update(float dt)
        {
            if (mIsWaitingDelete)
                return;

            bool requestIsDone = mWWWRequest.isDone;

            if (!requestIsDone && !mTimedOut)
            {
                mElapsedTimed += dt;

                // A timeout reports failure with the text "Timed out!" and flags the request, so
                // later Updates return at the top and the WWW is only disposed in Free.
                if (mElapsedTimed >= MaxWaitTime)
                {
                    mTimedOut = true;
                    WrapperReference.LogWarning(ToString() + "::Update> Max wait time reached,"
                                , " connection aborted.");

                    OnInternalResponse(false, "Timed out!");

                }

                return;
            }

            // At this point the download has finished; a non-empty error takes precedence over the
            // body.
            if (!mWWWRequest.isDone || !string.IsNullOrEmpty(mWWWRequest.error))
            {
                WrapperReference.LogWarning(ToString() + "::Update>",
                             "Connection error after " + mElapsedTimed + " seconds: " + mWWWRequest.error);

                OnInternalResponse(false, mWWWRequest.error);
            }
            else
            {
                OnInternalResponse(true, mWWWRequest.text);
            }
        }


        public virtual void Free()
        {
            mResponseCallback = null;
            mURL = string.Empty;
            if (mWWWRequest != null)
                mWWWRequest.Dispose();
            mWWWRequest = null;
        }


        // statics

        internal static string[,] ConvertJsonDataTableToStringBiArray(JsonData[] result)
        {
            string[,] stringResult = null;

            for (int i = 0; i < result.Length; i++)
            {
                JsonData jsonRow = result[i];

                // Width comes from the first row: [["a","b"],["c","d"]] gives a 2x2 grid with
                // [1,0] = "c". Shorter later rows leave null cells, longer ones throw
                // IndexOutOfRangeException, and an empty array returns null.
                stringResult = stringResult ?? new string[result.Length, jsonRow.Count];

                for (int j = 0; j < jsonRow.Count; j++)
                {
                    stringResult[i, j] = jsonRow[j].ToString();
                }
            }
            return stringResult;
        }


    }
}
