/*
 * GET request that starts its transfer as soon as it is built, using the base class's plain-URL
 * DoRequest.
 */
using Assets.Scripts.com.dravazo.framewok.utils.www.data;
using System;
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.utils.www.requests
{
    public class NWWWGetRequest: NWWWBaseRequest
    {
        public NWWWGetRequest(EnumNWWWContentType contentType,String url, System.Object customObject, System.Action<dtNWWWArgs> callbackResult)
            :base(EnumNWWWType.Get,contentType,url, customObject, callbackResult)
        {
            DoRequest();
        }
    }
}
