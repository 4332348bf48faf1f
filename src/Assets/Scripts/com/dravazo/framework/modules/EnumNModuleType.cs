/*
 * Kinds of platform service module, with None first so it is the default value.
 */
using UnityEngine;
namespace Assets.Scripts.com.dravazo.framework.modules
{
    public enum EnumNModuleType
    {
        None,

        IOS_GameCenter,

        IOS_NotificationCenter,

        GoogleApi,

        StoreKit,
    }

}
