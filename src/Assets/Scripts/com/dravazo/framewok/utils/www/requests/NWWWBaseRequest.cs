/*
 * Wraps one Unity WWW transfer and turns its outcome into a dtNWWWArgs callback, with optional
 * retries. Subclasses start the request from their constructors through the virtual DoRequest, and
 * retries call it again. Update is polled each tick. A finished transfer with no error and a
 * non-empty body is parsed by content type and reported. A failure is retried at once while the
 * retry count lasts, then retried after a delay if DoRequestAfterTries was called, and otherwise
 * reported as unsuccessful. Either outcome sets IsWaitingForDelete so the owner can free the
 * request.
 */
using Assets.Scripts.com.dravazo.framewok.core.events;
using Assets.Scripts.com.dravazo.framewok.utils.www.data;
using Assets.Scripts.com.dravazo.framework.utils.system.callbackTimer;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.utils.www.requests
{
    public class NWWWBaseRequest
    {
        public const string M_CONTENT_TYPE_JSON = "application/json";
        public const string M_CONTENT_TYPE_XML = "application/xml";
        
        protected WWW mWWW;
        protected EnumNWWWType mRequestType;
        protected EnumNWWWContentType mContentType;

        protected System.Action<dtNWWWArgs> mCallbackResult;

        protected string mUrl;
        protected System.Object mCustomObject;
        
        protected bool mIsWaitingForDelete;

        /// <summary>
        /// Number of immediate retries left after a failed transfer; it is decremented before each
        /// retry.
        /// </summary>
        private int mRequestRetryCount;
        /// <summary>
        /// One-shot switch: it is cleared when the delayed retry starts, so the delay happens at
        /// most once per request.
        /// </summary>
        private bool mRequestAfterTries_Enabled;
        private int mRequestAfterTries_WaitTime;
        private int mRequestAfterTries_NewTryCount;

        /// <summary>
        /// Timer for the delayed retry; it is set only while waiting, and during that time mWWW is
        /// null.
        /// </summary>
        private NInterval<NWWWBaseRequest> mITimer;
        
        public NWWWBaseRequest(EnumNWWWType requestType, EnumNWWWContentType contentType, String url, System.Object customObject, System.Action<dtNWWWArgs> callbackResult)
        {
            mUrl = url;
            mCustomObject = customObject;
            mContentType = contentType;
            mRequestType = requestType;
            mCallbackResult = callbackResult;
            
            mRequestRetryCount = 0;
            mIsWaitingForDelete = false;
            mRequestAfterTries_Enabled = false;
            mRequestAfterTries_WaitTime = mRequestAfterTries_NewTryCount = 0;
        }

        public bool IsWaitingForDelete
        {
            get{ return mIsWaitingForDelete;}
        }

        public void DoRequestRetryIfFails(int tryCount)
        {
            // Takes effect from the next failed transfer that Update sees.
            mRequestRetryCount = tryCount;
        }
        /// <summary>
        /// Example: 2 immediate retries plus newTryCount 1 give five attempts. These are the first
        /// attempt, two immediate retries, one after the wait, then one more immediate retry.
        /// </summary>
        public void DoRequestAfterTries(int waitTimeAfterTries, int newTryCount)
        {
            mRequestAfterTries_Enabled = true;
            mRequestAfterTries_WaitTime = waitTimeAfterTries;
            mRequestAfterTries_NewTryCount = newTryCount;
        }

        protected virtual void DoRequest()
        {
            // Plain GET of mUrl; overrides build other kinds of request.
            mWWW = new WWW(mUrl);
        }

        public virtual void Update(float dt)
        {
            if (mITimer!=null)
            {
                // Advances the delayed retry; the timer's end handler starts the new transfer.
                mITimer.Update(dt);
            }
            if (mWWW != null && mWWW.isDone)
            {
                // An empty body with no error counts as a failure and takes the retry path.
                if (mWWW.error == null && mWWW.text.Length > 0)
                {
                    switch (mContentType)
                    {
                        case EnumNWWWContentType.Application_Json:
                            System.IO.StringReader sr = new System.IO.StringReader(mWWW.text);
                            // A reply whose top level is not a JSON object ends the request as a failure.
                            Dictionary<String, object> data = MiniJSON.Json.Deserialize(sr) as Dictionary<String, object>;

                            dtNWWWArgs args;
                            args.Success = data != null;
                            args.Result = data;
                            args.CustomObject = mCustomObject;
                            if (mCallbackResult != null)
                            {
                                mCallbackResult(args);
                            }
                            // The reader is disposed after the callback, which receives only the
                            // parsed dictionary.
                            sr.Dispose();
                            sr = null;
                            break;
                        default:
                            // Only JSON is parsed; any other content type is reported as a
                            // failure, with no retries.
                            Assets.Scripts.com.dravazo.framewok.core.WrapperReference.LogError("NWWWBaseRequest::Update> Content Type: ", mContentType.ToString(), " not implemented.");

                            dtNWWWArgs argsError;
                            argsError.Success = false;
                            argsError.Result = null;
                            argsError.CustomObject = mCustomObject;
                            if (mCallbackResult != null)
                            {
                                mCallbackResult(argsError);
                            }
                            break;
                    }

                    mIsWaitingForDelete = true;
                    mRequestRetryCount = 0;
                    Assets.Scripts.com.dravazo.framewok.core.WrapperReference.Log("NWWWBaseRequest::Update> Response from this URL Request: ", mUrl);
                }
                else if (mRequestRetryCount == 0)
                {
                    if (mRequestAfterTries_Enabled)
                    {
                        mRequestAfterTries_Enabled = false;
                        // The delayed attempt gets its own budget of immediate retries.
                        mRequestRetryCount = mRequestAfterTries_NewTryCount;

                        if (mWWW != null)
                        {
                            mWWW.Dispose();
                        }
                        // While mWWW is null, Update only ticks the timer until the interval ends.
                        mWWW = null;

                        // Zero loops: one interval whose END_INTERVAL starts the new transfer.
                        mITimer = new NInterval<NWWWBaseRequest>(mRequestAfterTries_WaitTime, 0, this);
                        mITimer.AddEventListener(NIntervalEvent.END_INTERVAL, (NIntervalEvent iEvent, NWWWBaseRequest instance) =>
                        {
                            // The timer is freed and cleared first; DoRequest is virtual, so a
                            // POST sends its body again.
                            if (mITimer != null)
                            {
                                mITimer.Free();
                            }
                            mITimer = null;
                            instance.DoRequest();
                        });
                        
                    }
                    else
                    {
                        dtNWWWArgs args;
                        args.Success = false;
                        args.Result = null;
                        args.CustomObject = mCustomObject;
                        if (mCallbackResult != null)
                        {
                            mCallbackResult(args);
                        }
                        mIsWaitingForDelete = true;
                        // Logged after the callback; mWWW is still set here, so its error text is
                        // available.
                        Assets.Scripts.com.dravazo.framewok.core.WrapperReference.Log("NWWWBaseRequest::Update> Error from this URL Request: ", mUrl, " and the error message: " + mWWW.error);
                    }
                }
                else
                {
                    // Immediate retry: the finished WWW is disposed, and the virtual DoRequest
                    // creates a fresh one in the same call.
                    mRequestRetryCount--;

                    if (mWWW != null)
                    {
                        mWWW.Dispose();
                    }
                    mWWW = null;

                    DoRequest();
                }
            }
        }

        /// <summary>
        /// Disposes any transfer and drops the callback and object references; NWWWManager calls
        /// this once IsWaitingForDelete is set.
        /// </summary>
        public virtual void Free()
        {
            if (mWWW != null)
            {
                mWWW.Dispose();
            }
            mWWW = null;
            mITimer = null;
            mCustomObject = null;
            mCallbackResult = null;
        }
    }
}
