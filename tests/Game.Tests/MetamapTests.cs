/*
 * Drives the metamap scene end to end through the Game1Scenes helpers. Every test starts the
 * service with Harness.StartService, calls SignIn and starts TV_Metamap. It then taps objects by
 * hierarchy path, finishes animations with EndAnimation and asserts on texts, active flags,
 * animation states and the current scene. Results that arrive later are awaited with
 * Harness.Until. The first test starts the scene three times in one method and changes the
 * persistence data inside the setup callback each time, so each later block reads a newly built
 * ranking.
 */
using System.IO;
using System.Linq;
using Assets.Scripts.com.dravazo.framewok.components.animation;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.game.scenes;
using Assets.Scripts.com.game.scenes.data;
using Scripts.com.game.rentevel.data;
using Scripts.com.game.rentevel.persistence;
using Scripts.com.game.trivia_engine.configuration;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Game.Tests.Game1Scenes;

namespace Game.Tests
{
    public class Game1MetamapTests
    {
        /// <summary>
        /// Builds the parameter object for Start with from_login set to true; the tests that pass
        /// null start the scene without it.
        /// </summary>
        static NDynamicObject FromLogin()
        {
            var pm = new NDynamicObject();
            pm.Write("from_login", true);
            return pm;
        }

        [Fact]
        public void ShowsScoresAndRanking_TileOpensLevelSelect_BackReturns()
        {
            // The service is disposed when the method returns, after all three scene runs.
            using var service = Harness.StartService(out _);
            SignIn(true);
            Start(NEnumScenes.TV_Metamap, FromLogin(), data =>
            {
                // The setup callback writes game data before the assertions read the scene; these
                // two atoderm levels score 300 and 950.
                data.AddOrUpdateLevel(EnumTV_Spectrum.AtoDerm, 5, 1, 20f, 300, EnumTV_GameLevel.One, EnumTV_LevelStars.OneStar);
                data.AddOrUpdateLevel(EnumTV_Spectrum.AtoDerm, 6, 0, 30f, 950, EnumTV_GameLevel.Two, EnumTV_LevelStars.ThreeStars);
            });
            // The card total is the sum of the level scores, 300 + 950 = 1250, padded to five
            // digits; a spectrum with no saved levels shows 00000.
            Assert.Equal("01250", Text("GOP_Spectrums/spMM_content_atoderm/txt_score"));
            Assert.Equal("00000", Text("GOP_Spectrums/spMM_content_sensibio/txt_score"));
            Assert.Equal("Luis Perez", Text("GOP_HudMaster/spMM_hud/text"));

            // The ranking fills in later, so the test waits for the rank first. The popup writes
            // 1250 with a space for thousands, as "1 250 pts.", while the doctor info shows the
            // bare number.
            Assert.True(Harness.Until(() => Text("GOP_Metamap/Ranking/RankingPopUp/Yo/Rank") == "1"));
            Assert.Equal("Dr. Luis Perez", Text("GOP_Metamap/Ranking/RankingPopUp/Yo/Name"));
            Assert.Equal("1 250 pts.", Text("GOP_Metamap/Ranking/RankingPopUp/Yo/Score"));
            Assert.Equal("1250", Text("GOP_Metamap/GOP_DoctorInfo/Score/Number"));
            Transform rows = Get("GOP_Metamap/Ranking/RankingPopUp/Content").transform;
            // Each ranking row is a child of Content named with the doctor's display name, so the
            // child order is the rank order.
            Assert.Equal(new[] { "Dr. Luis Perez", "Dr. Juan Ruiz" }, Enumerable.Range(0, rows.childCount).Select(i => rows.GetChild(i).gameObject.name));

            // Tapping the place counter opens the ranking popup. While it is open, a tap on a
            // spectrum card only plays the card's hide state, and the back button closes the popup
            // again.
            Tap("GOP_Metamap/GOP_DoctorInfo/Puesto");
            EndAnimation("GOP_Metamap");
            Assert.True(Active("GOP_Metamap/Ranking/RankingPopUp/Labels"));
            Tap("GOP_Spectrums/spMM_content_atoderm");
            Assert.Equal("anim_metamap_hide", Get("GOP_Spectrums/spMM_content_atoderm").GetComponent<NAnimationController>().CurrentState);
            Tap("GOP_Metamap/Ranking/RankingPopUp/BackButton");
            EndAnimation("GOP_Metamap");
            Assert.False(Active("GOP_Metamap/Ranking/RankingPopUp/Labels"));

            // With the popup closed, the same tap leads to level select once the card animation
            // ends; the decoration text and camera colour follow the chosen spectrum.
            Tap("GOP_Spectrums/spMM_content_atoderm");
            EndAnimation("GOP_Spectrums/spMM_content_atoderm");
            Assert.True(Harness.Until(() => Scene is NScene_LevelSelect));
            Assert.Equal("Atoderm", Text("GOP_Decorations/text"));
            Assert.Equal(NScene_Metamap.Atoderm_Color, Camera.main.backgroundColor);

            Tap("spLS_BackButton");
            EndAnimation("GOP_Master");
            Assert.True(Harness.Until(() => Scene is NScene_Metamap));
            Assert.Equal("anim_metamap_disappear", Get("GOP_Spectrums/spMM_content_atoderm").GetComponent<NAnimationController>().CurrentState);

            // Persistence: saved doctors without game data get no row, and the places count only the rows shown.
            Start(NEnumScenes.TV_Metamap, FromLogin(), data =>
            {
                // Of the four saved doctors only two have game data, with totals 1250 and 300. The
                // expected rows are ranked 1 and 2, although the second of them is fourth in the
                // doctor list.
                TV_StaticSettings.ConnectionStatus = EnumTV_ConnectionStatus.Persistence;
                NPersistence_General general = NPersistence_Manager.Instance.General;
                general.Doctors = new[] { new dtTV_UserData { Name = "Ana", LastName = "Gil", UserName = "drgil" }, TV_StaticSettings.UserData, new dtTV_UserData { Name = "Eva", LastName = "Sanz", UserName = "drsanz" }, new dtTV_UserData { Name = "Juan", LastName = "Ruiz", UserName = "drruiz", Sex = EnumTV_UserSex.Male } };
                general.UserGameData = new[] { new dtTV_UserGameData { UserName = "drperez", TotalScore = 1250 }, new dtTV_UserGameData { UserName = "drruiz", TotalScore = 300 } };
                NPersistence_Manager.Instance.General = general;
            });
            rows = Get("GOP_Metamap/Ranking/RankingPopUp/Content").transform;
            // Each row's Rank child text is joined to the row name, so the number and the order
            // are checked together.
            Assert.Equal(new[] { "1 Dr. Luis Perez", "2 Dr. Juan Ruiz" }, Enumerable.Range(0, rows.childCount).Select(i => NUnityUtils.GetChildFromParent(rows.GetChild(i).gameObject, "Rank").GetComponent<TextMesh>().text + " " + rows.GetChild(i).gameObject.name));
            Assert.Equal("1", Text("GOP_Metamap/Ranking/RankingPopUp/Yo/Rank"));

            // 17 ranked doctors: the hidden ranking stays put under a drag on the map, and scrolls once its popup is open.
            Start(NEnumScenes.TV_Metamap, FromLogin(), data =>
            {
                TV_StaticSettings.ConnectionStatus = EnumTV_ConnectionStatus.Persistence;
                NPersistence_General general = NPersistence_Manager.Instance.General;
                // Seventeen doctors with distinct totals from 100 down to 84; the next assertion
                // expects a row for each of them.
                general.Doctors = Enumerable.Range(0, 17).Select(i => new dtTV_UserData { Name = "N" + i, LastName = "L" + i, UserName = "dr" + i }).ToArray();
                general.UserGameData = Enumerable.Range(0, 17).Select(i => new dtTV_UserGameData { UserName = "dr" + i, TotalScore = 100 - i }).ToArray();
                NPersistence_Manager.Instance.General = general;
            });
            Transform content = Get("GOP_Metamap/Ranking/RankingPopUp/Content").transform;
            Assert.Equal(17, content.childCount);
            // Before the popup opens, a drag on the map must leave the list content at y = 0.
            Drag();
            Assert.Equal(0f, content.localPosition.y);
            Tap("GOP_Metamap/GOP_DoctorInfo/Puesto");
            EndAnimation("GOP_Metamap");
            Drag();
            Assert.True(content.localPosition.y > 0f);
        }

        /// <summary>Presses, moves the mouse 100 units up and releases it.</summary>
        static void Drag()
        {
            // Each mouse change is held for two frames before the next one, so the press, the
            // short first move, the long second move and the release land in separate frames.
            Player.MousePosition = new Vector3(512f, 300f, 0f);
            Player.SetMouseButton(0, true);
            Harness.Frames(2);
            Player.MousePosition = new Vector3(512f, 320f, 0f);
            Harness.Frames(2);
            Player.MousePosition = new Vector3(512f, 400f, 0f);
            Harness.Frames(2);
            Player.SetMouseButton(0, false);
            Harness.Frames(2);
        }

        [Fact]
        public void ProfileOpensAndReturns_LogoutGoesToLogin()
        {
            using var service = Harness.StartService(out _);
            SignIn(true);
            Start(NEnumScenes.TV_Metamap, FromLogin());
            Tap("GOP_HudMaster/spMM_hud/spMM_hud_userpanel");
            EndAnimation("GOP_Metamap");
            Assert.True(Harness.Until(() => Scene is NScene_Profile));

            Tap("btn_ProfileBack");
            Assert.True(Harness.Until(() => Scene is NScene_Metamap));
            // Returning from the profile plays the metamap's appear transition, and Idle runs
            // before the logout tap.
            Assert.Equal("AC_Metamap_Transition_appear", Get("GOP_Metamap").GetComponent<NAnimationController>().CurrentState);
            Idle();

            Tap("GOP_HudMaster/spMM_hud/spMM_hud_logout");
            EndAnimation("GOP_Metamap");
            Assert.True(Harness.Until(() => Scene is NScene_Login));
            // The login scene keeps its parameters in the private field mParameters, which is read
            // here by reflection and must carry the cameFrom_metamap key.
            Assert.True(Field<NDynamicObject>(Scene, "mParameters").HasProperty("cameFrom_metamap"));
        }

        /// <summary>Also catches NotificationsIdList's loop marking the doctor's id (here notification 2 of another doctor) as seen.</summary>
        [Fact]
        public void Notifications_UnseenCountPolled_MarkedSeenWhenPopUpOpens()
        {
            // The out value is the folder of CSV sheets behind the service; the test reads it
            // through Rows and appends to it.
            using var service = Harness.StartService(out string sheets);
            SignIn(true);
            Start(NEnumScenes.TV_Metamap, null);
            Assert.True(Harness.Until(() => Active("NotificationCounter")));
            Assert.Equal("1", Text("NotificationCounter"));
            Transform rows = Get("GOP_Metamap/NotificationPopUp/Content").transform;
            Assert.True(Harness.Until(() => rows.childCount == 1));
            Assert.Contains("Bienvenido", NUnityUtils.GetChildFromParent(rows.GetChild(0).gameObject, "Message").GetComponent<TextMesh>().text);

            Tap("GOP_HudMaster/spMM_hud/spMM_hud_notifications");
            EndAnimation("GOP_Metamap");
            // Opening the popup must set the signed-in doctor's notification in sheet row 3 to
            // true, while row 1 keeps false.
            Assert.True(Harness.Until(() => Rows(sheets, "notificaciones")[3].EndsWith(",true")));
            Assert.EndsWith(",false", Rows(sheets, "notificaciones")[1]);

            // Closed again, the count polls 0; one new notification then shows the badge and reloads the list.
            Tap(new GameObject("NotificationPopUpBg"));
            EndAnimation("GOP_Metamap");
            // The condition never holds and the result is not asserted, so this call only lets
            // time pass while the popup is closed.
            Harness.Until(() => false, 200);
            Idle();
            // The appended unseen row must be picked up by polling: the list grows to two rows and
            // the new-notifications badge shows.
            File.AppendAllText(Path.Combine(sheets, "notificaciones.csv"), "5,2,Otro aviso,1,false\n");
            Assert.True(Harness.Until(() => rows.childCount == 2));
            Assert.True(Active("NewNotificationsCount"));
        }

        [Fact]
        public void PlayingOffline_HidesProfileNotificationsAndRanking()
        {
            using var service = Harness.StartService(out _);
            SignIn(false);
            // Offline mode with empty user data is set before Start, so the HUD shows the offline
            // text and hides the profile, notifications and doctor info.
            TV_StaticSettings.IsPlayingOffline = true;
            TV_StaticSettings.UserData = new dtTV_UserData();
            Start(NEnumScenes.TV_Metamap, null);
            Assert.Equal("¡Jugando desconectado!", Text("GOP_HudMaster/spMM_hud/text"));
            Assert.False(Active("GOP_HudMaster/spMM_hud/spMM_hud_userpanel"));
            Assert.False(Active("GOP_HudMaster/spMM_hud/spMM_hud_notifications"));
            Assert.False(Active("GOP_Metamap/GOP_DoctorInfo"));
        }

        /// <summary>The service goes down while on the map: the failed unseen-count request must not be read.</summary>
        [Fact]
        public void FailedUnseenCountRequest_IsIgnored()
        {
            // Held without using, so it can be disposed while the scene is still running.
            var service = Harness.StartService(out _);
            SignIn(true);
            Start(NEnumScenes.TV_Metamap, null);
            service.Dispose();
            // Time passes with the service down; any log line naming CheckForNewNotifications
            // means the reply of the failed request was read.
            Harness.Until(() => false, 400);
            Assert.DoesNotContain(Player.Log, line => line.Contains("CheckForNewNotifications"));
        }
    }
}
