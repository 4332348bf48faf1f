/*
 * Chooses between a label and a text field for the GUI layout helpers.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.components.utils
{
    public enum EnumNGUILayoutUtility
    {
        Label, 
        
        Textfield
    }

}
