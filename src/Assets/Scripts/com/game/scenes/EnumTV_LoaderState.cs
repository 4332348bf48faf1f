/*
 * Loader scene steps: none, connecting the database, transitioning to login, going to login.
 */
using UnityEngine;

namespace Assets.Scripts.com.game.scenes
{
    public enum EnumTV_LoaderState
    {
        None, 
        
        ConnectingDatabase,

        TransitionToLogin,

        GoToLogin
        
    }

}
