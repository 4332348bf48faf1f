/*
 * Key code filter enum holding a single member, SpecialN, set to 209.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framework.core.input.keyboard
{
    public enum EnumNKeyCodeFilter
    {

        SpecialN = 209
    }

}
