using Assets.Scripts.com.dravazo.framewok.components.animation;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.game.scenes;
using Assets.Scripts.com.game.scenes.data;
using Scripts.com.game.rentevel.data;
using Xunit;
using static Game.Tests.Game1Scenes;

namespace Game.Tests
{
    public class Game1LevelSelectTests
    {
        [Fact]
        public void ShowsStarsAndScores_SelectsLevel_PlayStartsGameSession()
        {
            using var service = Harness.StartService(out string sheets);
            SignIn(true);
            var pm = new NDynamicObject();
            pm.Write("spectrum", EnumTV_Spectrum.Cicabio);
            pm.Write("color", NScene_Metamap.Cicabio_Color);
            Start(NEnumScenes.TV_LevelSelect, pm, data =>
                data.AddOrUpdateLevel(EnumTV_Spectrum.Cicabio, 4, 2, 25f, 640, EnumTV_GameLevel.Two, EnumTV_LevelStars.TwoStars));
            Assert.Equal("640", Text("spLS_LevelContainer_2/text_score"));
            Assert.True(Active("spLS_LevelContainer_2/spLS_Star_2"));
            Assert.False(Active("spLS_LevelContainer_2/spLS_Star_3"));
            Assert.False(Active("spLS_LevelContainer_1/spLS_Star_1"));
            Assert.Equal("0", Text("spLS_LevelContainer_1/text_score"));

            // Tapping the same container twice turns its focus off again. Pressing play with
            // nothing focused only leaves GOP_Master in its appear state.
            Tap("spLS_LevelContainer_2");
            Assert.True(Active("spLS_LevelContainer_2/spLS_Focus"));
            Tap("spLS_LevelContainer_2");
            Assert.False(Active("spLS_LevelContainer_2/spLS_Focus"));
            Tap("spLS_PlayButton");
            Assert.Equal("anim_levelSelect_appear", Get("GOP_Master").GetComponent<NAnimationController>().CurrentState);

            // Focus moves from container 2 to container 5 rather than being added. Play then waits
            // for the master animation to end before the scene changes.
            Tap("spLS_LevelContainer_2");
            Tap("spLS_LevelContainer_5");
            Assert.False(Active("spLS_LevelContainer_2/spLS_Focus"));
            Assert.True(Active("spLS_LevelContainer_5/spLS_Focus"));
            Tap("spLS_PlayButton");
            EndAnimation("GOP_Master");
            Assert.True(Harness.Until(() => Scene is NScene_TriviaGame));
            NDynamicObject game = Field<NDynamicObject>(Scene, "mParameters");
            Assert.Equal(EnumTV_Spectrum.Cicabio, game.Read<EnumTV_Spectrum>("spectrum"));
            // The focused container's number, 5, becomes the level parameter passed to the trivia
            // game.
            Assert.Equal(5, game.Read<int>("level"));
            Assert.True(game.HasProperty("cameFrom_levelSelect"));
            Assert.True(Harness.Until(() => Rows(sheets, "sesiones").Length == 1));
            // Exactly one session row is written, and it is compared as a whole CSV line.
            Assert.Equal("2,,,4,5", Rows(sheets, "sesiones")[0]);
        }
    }
}
