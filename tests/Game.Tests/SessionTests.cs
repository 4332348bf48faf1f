/*
 * Checks that a signed-in session row appears in the service's "sesiones" sheet when the
 * application resumes and is removed when it pauses. The first test does this through the player's
 * pause flag in two scenes, and the second through the trivia game scene's own pause handler. Each
 * test starts the service through Harness, signs in and starts a scene. It then polls the sheet
 * with Harness.Until rather than reading it once.
 */
using Assets.Scripts.com.dravazo.framewok.core.events;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.game.scenes;
using Assets.Scripts.com.game.scenes.data;
using Scripts.com.game.rentevel.data;
using UnityEngine.StandIn;
using Xunit;
using static Game.Tests.Game1Scenes;

namespace Game.Tests
{
    public class Game1SessionTests
    {
        /// <summary>
        /// Builds the parameter object handed to NScene_TriviaGame; the row asserted in the in-game
        /// test ends with the same 3 written here as the level.
        /// </summary>
        static NDynamicObject Game()
        {
            var pm = new NDynamicObject();
            pm.Write("spectrum", EnumTV_Spectrum.Sebium);
            pm.Write("level", 3);
            return pm;
        }

        [Theory]
        [InlineData(NEnumScenes.TV_Metamap)]
        [InlineData(NEnumScenes.TV_LevelSelect)]
        public void PauseRemovesSession_ResumeReopensIt(NEnumScenes scene)
        {
            // Disposing the service ends it with the test; sheets is the value every Rows call
            // reads from.
            using var service = Harness.StartService(out string sheets);
            SignIn(true);
            Start(scene, null);
            Player.Pause(false);
            // Pause(false) resumes, so one row must appear; Until returns false if the condition
            // never holds, failing the assert.
            Assert.True(Harness.Until(() => Rows(sheets, "sesiones").Length == 1));
            Assert.Equal("2,,windows_player,-1,-1", Rows(sheets, "sesiones")[0]);
            Player.Pause(true);
            Assert.True(Harness.Until(() => Rows(sheets, "sesiones").Length == 0));
        }

        /// <summary>The quiz's hierarchy is not built here: the game scene's own pause handler is called.</summary>
        [Fact]
        public void InGame_ResumeReopensGameSession_PauseRemovesIt()
        {
            using var service = Harness.StartService(out string sheets);
            SignIn(true);
            Start(NEnumScenes.TV_Metamap, null);
            var game = new NScene_TriviaGame(Game());
            game.OnApplicationPause(NApplicationPauseEvent.Playing);
            Assert.True(Harness.Until(() => Rows(sheets, "sesiones").Length == 1));
            Assert.Equal("2,,,5,3", Rows(sheets, "sesiones")[0]);
            game.OnApplicationPause(NApplicationPauseEvent.InPause);
            Assert.True(Harness.Until(() => Rows(sheets, "sesiones").Length == 0));
        }
    }
}
