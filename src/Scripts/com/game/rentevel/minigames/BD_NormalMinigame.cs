/*
 * Gives the normal question minigame its own answer sprites, which are loaded from Resources once
 * in the constructor and chosen by answer state in GetSpriteByAnswer.
 */
using Scripts.com.game.trivia_engine;
using Assets.Scripts.com.dravazo.framework.modules;
using Scripts.com.game.trivia_engine.minigames.normal;
using UnityEngine;

namespace Scripts.com.game.rentevel.minigames
{
    public class BD_NormalMinigame : TV_NormalQuestionMinigame
    {
        private const string BASE_PATH = "rentevel/trivia/";

        private readonly Sprite mSprite_GoodAnswer;
        private readonly Sprite mSprite_BadAnswer;

        public BD_NormalMinigame(TV_MinigameController controller) : base(controller)
        {
            // Resources.Load returns null when no sprite exists at the path, so a missing asset
            // shows up later as a null sprite rather than as an error here.
            mSprite_GoodAnswer = Resources.Load<Sprite>(BASE_PATH + "spTV_Answer_Correctly");
            mSprite_BadAnswer = Resources.Load<Sprite>(BASE_PATH + "spTV_Answer_Incorrectly");
        }

        protected override Sprite GetSpriteByAnswer(EnumTV_AnswerState answer)
        {
            Sprite retSprite = null;

            // Any state other than GoodAnswer or BadAnswer leaves the result null.
            switch(answer)
            {
                case EnumTV_AnswerState.GoodAnswer:     retSprite = mSprite_GoodAnswer;     break;
                case EnumTV_AnswerState.BadAnswer:      retSprite = mSprite_BadAnswer;      break;
            }

            return retSprite;
        }

    }
}
