/*
 * HTTP method used by a web request: either GET or POST, nothing else.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.utils.www.data
{
    public enum EnumNWWWType
    {

        Get, 
        
        Post
    }

}
