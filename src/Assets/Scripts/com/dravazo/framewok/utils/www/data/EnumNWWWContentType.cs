/*
 * Content type for web requests: application JSON or application XML, one of two.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.utils.www.data
{
    public enum EnumNWWWContentType
    {

        Application_Json, 


        Application_Xml
    }

}
