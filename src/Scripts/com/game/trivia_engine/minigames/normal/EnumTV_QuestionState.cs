/*
 * Question states: the initial state, and disappearing from view.
 */
using UnityEngine;

namespace Scripts.com.game.trivia_engine.minigames.normal
{
    public enum EnumTV_QuestionState
    {

        Init,


        Disappear
    }

}
