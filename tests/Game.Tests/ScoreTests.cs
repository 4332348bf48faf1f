using Scripts.com.game.trivia_engine.configuration;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class Game2ScoreTests
    {
        // Two questions of 10 s, 100 a right answer, 10 a second left, stars at 30/55/85 % of the
        // maximum (every answer right, no time used): campaign x2 may pass 100 %; one right and one
        // run out is about half; two run out at -50 each is below zero, so 0.
        [Theory]
        [InlineData(2, true, 0f, 3)]
        [InlineData(1, false, 0f, 1)]
        [InlineData(0, false, -50f, 0)]
        public void Score_RightWrongAndTimeLeft_TimesCampaign_NeverBelowZero_StarsFromThePercentage(int right, bool campaign, float perWrong, int stars)
        {
            using (Game2Scene s = new Game2Scene(false))
            {
                Game2Scene.Persist();
                Game2Scene.SaveQuestions(1, 1, 1);
                TV_StaticSettings.InitialConfiguration.ScoreByIncorrectAnswer = perWrong;
                TV_StaticSettings.CampaignIsActive = campaign;
                TV_StaticSettings.MultiplierCampaign = 2;
                s.Play();
                for (int i = 0; i < right; i++) s.Answer();
                s.WaitForEnd();
                s.Step(90);

                float score = right * 100f + (2 - right) * perWrong + (20f * 10f - s.Minigame.TimeSpentPlaying * 10f);
                score = System.Math.Max(0f, campaign ? score * 2 : score);
                Assert.Equal(((int)score).ToString(), Game2Scene.Text("GO_Text_Score_Value"));
                for (int i = 1; i <= 3; i++)
                    Assert.Equal(i <= stars ? "anim_stars_stand" : "anim_stars_hide", Game2Scene.State(GameObject.Find("parent_star_" + i)));
                Assert.Equal("", Game2Scene.Exceptions());
            }
        }
    }
}
