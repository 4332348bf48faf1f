/*
 * Text formatting commands that can be applied: bold, color, italic and underline.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.gui_components.commands.data
{
    public enum NEnumTextCommands
    {

        CBold,


        CColor,


        CItalic,


        CUnderline
    }

}
