/*
 * Checks the scorecard shown after a level: the level title and score, stars appearing one after
 * another, the ranking filled from the service, a ranking request that fails, and the home and
 * retry buttons. Each test plays a short level in a Game2Scene, steps frames with Step or waits
 * with Until, and ends by asserting that no exception text was collected.
 */
using System.Linq;
using Scripts.com.game.rentevel.persistence;
using Scripts.com.game.trivia_engine.configuration;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class Game2ScorecardTests
    {
        [Fact]
        public void Scorecard_LevelScoreStarsInTurnAndTopTen_HomeReturnsToTheMetamap()
        {
            using (Game2Scene s = new Game2Scene())
            {
                TV_StaticSettings.InitialConfiguration.QuestionsByLevel = 1;
                s.Play();
                s.Answer();
                s.WaitForEnd();
                // The finished level has logged an email send by the time the scorecard is
                // checked.
                Assert.True(Game2Scene.Logged("NCommon::SendEmailToGmail> "));
                Assert.Equal("1", Game2Scene.Text("GO_Text_Level_Title"));
                string score = Game2Scene.Text("GO_Text_Score_Value");
                // After 35 steps only the first star has left its hide state; the third one shows
                // later.
                s.Step(35);
                Assert.Equal(new[] { true, false, false }, new[] { 1, 2, 3 }.Select(i => Game2Scene.State(GameObject.Find("parent_star_" + i)) != "anim_stars_hide"));

                Assert.True(s.Until(() => Game2Scene.State(GameObject.Find("parent_star_3")) != "anim_stars_hide"));
                Assert.True(s.Until(() => Game2Scene.Text("GO_TR_Title_2") != "", true));
                // The titles read 1º and 2º. The second row's second child holds the played score,
                // which also equals the accumulated score shown.
                Assert.Equal(new[] { "1º", "2º" }, new[] { 1, 2 }.Select(i => Game2Scene.Text("GO_TR_Title_" + i)));
                Assert.Contains("Ruiz", Game2Scene.Text("text_name"));
                Assert.Equal(score, GameObject.Find("GO_TR_Title_2").transform.GetChild(1).GetComponent<TextMesh>().text);
                Assert.Equal(score, Game2Scene.Text("GO_Text_Accum_Score_Value"));
                // The third ranking child stays inactive, and the Yo marker sits at (0, -2.2, -1).
                Assert.False(GameObject.Find("GO_Ranking").transform.GetChild(2).gameObject.activeSelf);
                Assert.Equal(new Vector3(0f, -2.2f, -1f), GameObject.Find("Yo").transform.localPosition);
                Assert.Equal("", Game2Scene.Exceptions());

                s.Click(GameObject.Find("spScore_Button_Home"));
                Assert.True(s.Until(() => Application.loadedLevelName == "TV_Metamap"));
            }
        }

        // TV_RentevelGame.cs:749-752 → scorecard.cs:143: the ranking request fails after the save.
        [Fact]
        public void Scorecard_AFailedRankingRequestLeavesTheRankingAlone()
        {
            using (Game2Scene s = new Game2Scene())
            {
                TV_StaticSettings.InitialConfiguration.QuestionsByLevel = 1;
                s.Play();
                s.Answer();
                s.WaitForEnd();
                Assert.True(s.Until(() => Game2Scene.Logged("DB_SaveGameData was success"), true));
                // The service stops only after the save succeeded, so the connection error hits
                // the ranking request; the first title must stay empty.
                s.StopService();
                Assert.True(s.Until(() => Game2Scene.Logged("Connection error"), true));
                s.Step(5);
                Assert.Equal("", Game2Scene.Text("GO_TR_Title_1"));
                Assert.Equal("", Game2Scene.Exceptions());
            }
        }

        // RestartGame: one sub-group is drawn again, and the time left scores again.
        [Fact]
        public void Retry_DrawsOneSubGroupAgain_AndScoresTheTimeLeft()
        {
            using (Game2Scene s = new Game2Scene(false))
            {
                Game2Scene.Persist();
                // Five questions in sub-groups 1, 1, 1, 2 and 2 with four per level; two answers
                // end the first play.
                Game2Scene.SaveQuestions(1, 1, 1, 2, 2);
                TV_StaticSettings.InitialConfiguration.QuestionsByLevel = 4;
                s.Play();
                s.Answer();
                s.Answer();
                s.WaitForEnd();
                Transform ranking = GameObject.Find("GO_Ranking").transform;
                // The first ranking hides its second row. Four extra doctors with totals 1 to 4
                // then make the next ranking five rows long.
                Assert.False(ranking.GetChild(1).gameObject.activeSelf);
                // The second ranking has five doctors.
                NPersistence_General general = NPersistence_Manager.Instance.General;
                general.Doctors = general.Doctors.Concat(Enumerable.Range(1, 4).Select(i => new dtTV_UserData { Name = "N" + i, LastName = "L" + i, UserName = "dr" + i })).ToArray();
                general.UserGameData = general.UserGameData.Concat(Enumerable.Range(1, 4).Select(i => new dtTV_UserGameData { UserName = "dr" + i, TotalScore = i })).ToArray();
                NPersistence_Manager.Instance.General = general;

                s.Click(GameObject.Find("spScore_Button_Retry"));
                s.Answer();
                // The retry draws two questions, all from one sub-group.
                Assert.Equal(2, s.Group.Count);
                Assert.Single(s.Group.Questions.Select(q => q.SubGroup).Distinct());
                s.Answer();
                s.WaitForEnd();
                // Two right answers are worth 200, so a score above 390 needs the time-left part
                // to count again.
                Assert.True(int.Parse(Game2Scene.Text("GO_Text_Score_Value")) > 390);
                // Rows hidden by the first ranking show again, and a drag far left stops at the fifth row (8.04 - 5 x 2.68).
                Assert.True(Enumerable.Range(0, 5).All(i => ranking.GetChild(i).gameObject.activeSelf));
                // The mouse moves from x 900 to 880 and then to 100, far enough left to push the
                // ranking to its limit.
                Player.MousePosition = new Vector3(900f, 100f, 0f);
                Player.SetMouseButton(0, true);
                s.Step(2);
                Player.MousePosition = new Vector3(880f, 100f, 0f);
                s.Step(2);
                Player.MousePosition = new Vector3(100f, 100f, 0f);
                s.Step(2);
                Player.SetMouseButton(0, false);
                s.Step(2);
                Assert.Equal(-5.36f, ranking.localPosition.x, 3);
                Assert.Equal("", Game2Scene.Exceptions());
            }
        }
    }
}
