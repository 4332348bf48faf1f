/*
 * Owns the list of pending web requests. CreateRequest builds a GET or POST request, which starts
 * its transfer in its own constructor, and Update advances each request every tick. A request that
 * has delivered its result flags itself as waiting for delete, and the next Update frees and
 * removes it instead of updating it.
 */
using Assets.Scripts.com.dravazo.framewok.utils.www.data;
using Assets.Scripts.com.dravazo.framewok.utils.www.requests;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.com.dravazo.framewok.utils.www
{
    public class NWWWManager
    {
        public List<NWWWBaseRequest> mRequests;

        public NWWWManager()
        {
            mRequests = new List<NWWWBaseRequest>();
        }

        /// <summary>
        /// Create a new URL Request.
        /// Make a WWW.
        /// </summary>
        public NWWWBaseRequest CreateRequest(EnumNWWWType requestType, EnumNWWWContentType contentType, String url, System.Object customObject, Action<dtNWWWArgs> callbackResult)
        {
            // Passes no parameters; only a POST request uses them.
            return CreateRequest(requestType, contentType, url, customObject, null, callbackResult);
        }
        public NWWWBaseRequest CreateRequest(EnumNWWWType requestType, EnumNWWWContentType contentType, String url, System.Object customObject, Dictionary<String, object> parameters, Action<dtNWWWArgs> callbackResult)
        {
            NWWWBaseRequest result = null;

            switch(requestType)
            {
                case EnumNWWWType.Get:
                    result = new NWWWGetRequest(contentType, url, customObject,callbackResult);
                    break;
                case EnumNWWWType.Post:
                    result = new NWWWPostRequest(contentType, url, customObject, parameters, callbackResult);
                    break;
            }

            // A request type other than Get or Post leaves result null; the null is still stored,
            // and Update skips it.
            mRequests.Add(result);

            return result;
        }

        public void Update(float dt)
        {
            for (int i = 0; i < mRequests.Count; i++)
            {
                NWWWBaseRequest request = mRequests[i];
                if (request != null)
                {
                    if (!request.IsWaitingForDelete)
                    {
                        request.Update(dt);
                    }
                    else
                    {
                        request.Free();
                        request = null;
                        mRequests.RemoveAt(i);
                        // Steps the index back so that the element shifted into index i is not
                        // skipped.
                        i--;
                    }
                }
            }
        }

        public void Free()
        {
            // Drops the list reference; Update reads the list, so it cannot run after this.
            mRequests = null;
        }
    }
}
