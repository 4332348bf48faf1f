/*
 * POST request whose body is the parameter dictionary serialized as JSON; the transfer starts in
 * the constructor, and retries rebuild the same body.
 */
using Assets.Scripts.com.dravazo.framewok.utils.www.data;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.utils.www.requests
{
    public class NWWWPostRequest: NWWWBaseRequest
    {
        private Dictionary<String,object> mParameters;

        public NWWWPostRequest(EnumNWWWContentType contentType, String url, System.Object customObject, Dictionary<String,object> parameters, System.Action<dtNWWWArgs> callbackResult)
            :base(EnumNWWWType.Post,contentType, url, customObject, callbackResult)
        {
            // Stored before DoRequest runs, because DoRequest reads it to build the body.
            mParameters = parameters;
            DoRequest();
        }

        protected override void DoRequest()
        {
            switch(mContentType)
            {
                case EnumNWWWContentType.Application_Json:
                    String bodyJsonString = MiniJSON.Json.Serialize(mParameters);

                    // Passed to WWW as the request headers, with Content-Length taken from the
                    // JSON string's length.
                    var formData = new Dictionary<string, string>();
                    formData.Add("Content-Type", NWWWBaseRequest.M_CONTENT_TYPE_JSON);
                    formData.Add("Content-Length", bodyJsonString.Length.ToString());
                    mWWW = new WWW(mUrl, System.Text.Encoding.UTF8.GetBytes(bodyJsonString), formData);
                    formData = null;
                    break;
                default:
                    Assets.Scripts.com.dravazo.framewok.core.WrapperReference.LogError("NWWWBaseRequest::DoRequest> Content Type: ", mContentType.ToString(), " not implemented.");
                    break;
            }
        }

        public override void Free()
        {
            mParameters = null;

            base.Free();
        }
    }
}
