/*
 * Plays one spectator round of the second game and checks its confirmation popup. A wrong code
 * leaves the popup standing and writes nothing to the user sheet. The configured code then saves
 * the bonus-weighted score, adds a history row and logs an email send, with no exception raised
 * during the run.
 */
using System.Linq;
using Scripts.com.game.rentevel.data;
using Scripts.com.game.trivia_engine.configuration;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class Game2ConfirmationTests
    {
        [Fact]
        public void Visitor_WrongCodeRefused_RightCodeRecordsWithTheBonusAndReports()
        {
            using (Game2Scene s = new Game2Scene())
            {
                // These static settings are written before Play, so the round starts as a
                // signed-in spectator. One question per level lets a single Answer reach
                // WaitForEnd.
                TV_StaticSettings.LoginCharacter = EnumTV_LoginCharacter.Spectator;
                TV_StaticSettings.AccessCodeSpectator_SignedIn = "VISIT01";
                TV_StaticSettings.Spectator_FullName = "Carla Diaz";
                TV_StaticSettings.InitialConfiguration.QuestionsByLevel = 1;
                s.Play();
                s.Answer();
                s.WaitForEnd();
                // The popup is looked up once and reused, so its animation state can be read after
                // each attempt.
                GameObject popup = GameObject.Find("PFab_ConfirmationPopup");

                s.Click(GameObject.Find("code_confirmation_bg"));
                Player.TypeIntoKeyboard("NOPE");
                s.Step();
                s.Click(GameObject.Find("button_confirmation_ok"));
                // Ten frames give the wrong code time to have any effect before the popup state is
                // checked.
                s.Step(10);
                Assert.Equal("anim_confirmation_stand", Game2Scene.State(popup));
                // Column 2 of the user's row stays empty, which shows the rejected code recorded
                // nothing.
                Assert.Equal("", s.Sheet("usuario").First(r => r[0] == "drperez")[2]);

                s.Click(GameObject.Find("code_confirmation_bg"));
                Player.TypeIntoKeyboard("VISIT01");
                s.Step();
                s.Click(GameObject.Find("button_confirmation_ok"));
                // Until steps frames until the save log line appears, or returns false.
                Assert.True(s.Until(() => Game2Scene.Logged("DB_SaveGameData was success: True"), true));

                // Expected score: 100, plus 10 × 10 less ten points per second played. Then 5% is
                // added on top. With 2 s played: 100 + 80 = 180, then 180 × 1.05 = 189, truncated
                // by the int cast.
                float score = 100f + (10f * 10f - s.Minigame.TimeSpentPlaying * 10f);
                score *= 1f + 5f / 100f;
                Assert.Equal(((int)score).ToString(), Game2Scene.Text("GO_Text_Score_Value"));
                Assert.Equal(((int)score).ToString(), s.Sheet("usuario").First(r => r[0] == "drperez")[1]);
                Assert.Equal("2", s.Sheet("historial").Last()[0]);
                Assert.True(Game2Scene.Logged("NCommon::SendEmailToGmail> "));
                Assert.Equal("", Game2Scene.Exceptions());
            }
        }
    }
}
