/*
 * Test scene states: none, initialising, and interacting with the dropdown menu.
 */
using UnityEngine;

namespace Assets.Scripts.com.game.scenes
{
    public enum EnumTV_TestState
    {
        None, 
        
        Init,

        InteractionDropdownMenu
    }

}
