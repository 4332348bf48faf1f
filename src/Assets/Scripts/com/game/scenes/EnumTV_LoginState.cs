/*
 * Login scene states: appearing, appearing from the metamap, disappearing, interaction setup, then
 * username and password input.
 */
using UnityEngine;

namespace Assets.Scripts.com.game.scenes
{
    public enum EnumTV_LoginState
    {
        None, 
        
        AppearScene,

        AppearScene_FromMetamap,

        DisappearScene,

        InitializeInteraction,

        Interaction_UserName,

        Interaction_Password,

    }

}
