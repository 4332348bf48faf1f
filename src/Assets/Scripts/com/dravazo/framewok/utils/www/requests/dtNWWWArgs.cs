/*
 * Web request outcome: a success flag, the result object, plus an extra custom object.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.utils.www.requests
{
    public struct dtNWWWArgs
    {

        public bool Success;

        public object Result;

        public object CustomObject;
    }

}
