/*
 * Scene identifiers for the game, with None first, then trivia, loader, login, metamap, level
 * select, profile, transition and test.
 */
using UnityEngine;

namespace Assets.Scripts.com.game.scenes.data
{
    public enum NEnumScenes
    {

        None,
        
        TV_TriviaGame,

        TV_Loader,

        TV_Login,

        TV_Metamap,

        TV_LevelSelect,

        TV_Profile,

        Transition,

        Test
        
    }

}
