/*
 * Empty Unity PropertyAttribute used only as a marker on fields.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framework.unity_attributes.att_readonly
{
    public class ATT_ReadOnlyAttribute : PropertyAttribute
    {
    }
}
