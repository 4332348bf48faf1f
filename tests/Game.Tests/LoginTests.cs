using System.IO;
using System.Linq;
using Assets.Scripts.com.dravazo.framewok.components.animation;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.game.scenes.data;
using Scripts.com.game.rentevel.data;
using Scripts.com.game.rentevel.database;
using Scripts.com.game.rentevel.database.game_data;
using Scripts.com.game.rentevel.persistence;
using Scripts.com.game.trivia_engine.configuration;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game from the loader to the login scene, and the login's keyboard and buttons driven as a player does.</summary>
    public class LoginTests
    {
        /// <summary>Boots the loader (on the given save folder) and waits for the login's first field.</summary>
        static string ToLogin(string folder = null)
        {
            TV_StaticSettings.IsPlayingOffline = false;
            TV_StaticSettings.UserName_SignedIn = null;
            TV_StaticSettings.UserData = new dtTV_UserData();
            TV_StaticSettings.AccessCodeSpectator_SignedIn = string.Empty;
            folder = Harness.Boot("TV_Loader", null, folder);
            // Waits up to 900 frames for the loader's sync to reach TV_Login, and also for the
            // keyboard the login opens for its first field.
            Assert.True(Harness.Until(() => Application.loadedLevelName == "TV_Login" && Player.OpenKeyboard != null, 900));
            return folder;
        }

        static void Type(string line)
        {
            // Waits for an open keyboard before typing, then steps one frame so the login handles
            // the submitted line.
            Assert.True(Harness.Until(() => Player.OpenKeyboard != null));
            Player.TypeIntoKeyboard(line);
            Harness.Frames(1);
        }

        static bool Reached(string level) => Harness.Until(() => Application.loadedLevelName == level);

        /// <summary>
        /// Creates a collider 100 units wide named after the button and presses button 0 at 512,384
        /// for one frame down and one frame up, then destroys it. The tests expect the login to
        /// react according to the object's name.
        /// </summary>
        static void Click(string name)
        {
            var go = new GameObject(name);
            go.AddComponent<BoxCollider>().size = Vector3.one * 100;
            Player.MousePosition = new Vector3(512, 384, 0);
            Player.SetMouseButton(0, true);
            Harness.Frames(1);
            Player.SetMouseButton(0, false);
            Harness.Frames(1);
            Object.Destroy(go);
        }

        /// <summary>
        /// Skip(1) drops the header line, so an empty result means no session row was written.
        /// </summary>
        static string[] Sessions(string sheets) => File.ReadAllLines(Path.Combine(sheets, "sesiones.csv")).Skip(1).ToArray();

        /// <summary>drperez has a usuario row; its game-data cell (one Sebium level of 300) is read into the game data.</summary>
        [Fact]
        public void Doctor_RightPassword_ReachesMetamap_WithSheetDataAndSession()
        {
            using var service = Harness.StartService(out string sheets);
            var sebium = dtTV_DBSpectrum.Create(EnumTV_Spectrum.Sebium);
            sebium.AddOrUpdateLevel(5, 1, 20f, 300, EnumTV_GameLevel.One, EnumTV_LevelStars.OneStar);
            string users = Path.Combine(sheets, "usuario.csv");
            // drperez's game-data cell holds no data in the sample, and here it gets one Sebium
            // level One record of 300 points.
            File.WriteAllText(users, File.ReadAllText(users).Replace("drperez,1250,", "drperez,1250," + TV_DatabaseGameData.GetHexDataFromSpectrumData(sebium)));
            ToLogin();
            // A previous user's progress, which the sign-in must not carry over.
            TV_Database.Instance.GameData.AddOrUpdateLevel(EnumTV_Spectrum.Sensibio, 5, 0, 10f, 900, EnumTV_GameLevel.Two, EnumTV_LevelStars.ThreeStars);
            // The two keyboard fields take the user name first and then the password.
            Type("drperez");
            Type("perez123");
            Assert.True(Reached("TV_Metamap"));
            dtTV_UserData user = TV_StaticSettings.UserData;
            Assert.Equal((2, "Luis", "Perez", "Pediatria", "drperez", "gold"), (user.IdDoctor, user.Name, user.LastName, user.Speciality, user.UserName, user.UserCategory));
            Assert.Equal(("drperez", EnumTV_LoginCharacter.Doctor, false), (TV_StaticSettings.UserName_SignedIn, TV_StaticSettings.LoginCharacter, TV_StaticSettings.IsPlayingOffline));
            // A total of 300 shows that the earlier Sensibio 900 was dropped and only the sheet's
            // Sebium level counts.
            Assert.Equal(300, TV_Database.Instance.GameData.Calculate_TotalScoreOfGame());
            Assert.True(Harness.Until(() => Sessions(sheets).Length == 1));
            // The row is compared whole. The visitor test's row holds the access code in the
            // second column, where this one is empty.
            Assert.Equal("2,,windows_player,-1,-1", Sessions(sheets)[0]);
        }

        [Fact]
        public void WrongPassword_AndEmptyUserName_StayInLogin()
        {
            using var service = Harness.StartService(out string sheets);
            ToLogin();
            // The wrong password leaves the login open. An empty user name is then submitted and
            // must be refused as well.
            Type("drperez");
            Type("wrong");
            Assert.True(Harness.Until(() => Player.OpenKeyboard != null));
            Type("");
            // Thirty frames give any reply time to arrive before the test checks that nothing
            // changed.
            Harness.Frames(30);
            Assert.Equal("TV_Login", Application.loadedLevelName);
            Assert.NotNull(Player.OpenKeyboard);
            Assert.Null(TV_StaticSettings.UserName_SignedIn);
            Assert.Empty(Sessions(sheets));
        }

        [Fact]
        public void Persistence_DoctorSignsInFromTheSavedFile()
        {
            string folder;
            // The first run saves the general data online, and the service is disposed before the
            // second boot.
            using (Harness.StartService(out _))
            {
                folder = ToLogin();
                Assert.True(Harness.Until(() => File.Exists(Path.Combine(folder, NPersistence_Manager.GAME_DATA_FILE_PATH + ".pxa")), 900));
            }
            ToLogin(folder);
            // Without the service, the loader answers from the saved file, so the status is
            // Persistence.
            Assert.Equal(EnumTV_ConnectionStatus.Persistence, TV_StaticSettings.ConnectionStatus);
            Type("drgomez");
            Type("gomez123");
            Assert.True(Reached("TV_Metamap"));
            Assert.Equal((3, "Rosa", "drgomez"), (TV_StaticSettings.UserData.IdDoctor, TV_StaticSettings.UserData.Name, TV_StaticSettings.UserName_SignedIn));
            // No saved progress yet: the sign-in keeps an empty record, which a level played now is saved into.
            var played = dtTV_DBSpectrum.Create(EnumTV_Spectrum.Sensibio);
            played.AddOrUpdateLevel(5, 1, 20f, 300, EnumTV_GameLevel.One, EnumTV_LevelStars.OneStar);
            bool saved = false;
            // The callback is answered without stepping any frames, and the local General then
            // holds drgomez's total of 300.
            TV_Database.Instance.DB_SaveGameData("usuario", "drgomez", "gama_1_data", 300, TV_DatabaseGameData.GetHexDataFromSpectrumData(played), ok => saved = ok);
            Assert.True(saved);
            Assert.Equal(300, NPersistence_Manager.Instance.General.UserGameData.Single(u => u.UserName == "drgomez").TotalScore);
        }

        [Fact]
        public void Visitor_AccessCodeThenDoctor_SetsVisitorFields()
        {
            using var service = Harness.StartService(out string sheets);
            ToLogin();
            // After the visitor button, the field takes an access code. The password text then
            // lists the doctors linked to that code.
            Click("btn_Visitor");
            Type("VISIT01");
            Assert.True(Harness.Until(() => GameObject.Find("txt_Password").GetComponent<TextMesh>().text.Contains("drgomez: Rosa Gomez")));
            // Choosing drgomez signs in as that doctor, while the visitor's own code and name are
            // kept.
            Type("drgomez");
            Assert.True(Reached("TV_Metamap"));
            Assert.Equal((EnumTV_LoginCharacter.Spectator, "VISIT01", "Carla Diaz"), (TV_StaticSettings.LoginCharacter, TV_StaticSettings.AccessCodeSpectator_SignedIn, TV_StaticSettings.Spectator_FullName));
            Assert.Equal((3, "drgomez"), (TV_StaticSettings.Spectator_DoctorChoosedData.Id, TV_StaticSettings.Spectator_DoctorChoosedData.UserName));
            Assert.Equal((3, "drgomez"), (TV_StaticSettings.UserData.IdDoctor, TV_StaticSettings.UserName_SignedIn));
            Assert.True(Harness.Until(() => Sessions(sheets).Length == 1));
            Assert.Equal("3,VISIT01,windows_player,-1,-1", Sessions(sheets)[0]);
        }

        [Fact]
        public void Offline_SetsIsPlayingOffline_WithoutASession()
        {
            using var service = Harness.StartService(out string sheets);
            ToLogin();
            // Offline needs no typing: it goes straight to the metamap and writes no session row.
            Click("btn_Offline");
            Assert.True(Reached("TV_Metamap"));
            Assert.True(TV_StaticSettings.IsPlayingOffline);
            Assert.Empty(Sessions(sheets));
        }

        /// <summary>The metamap plays its appear transition only for cameFrom_profile (checkComingFrom_Partial).</summary>
        [Fact]
        public void Profile_ShowsDoctor_BackReturnsToMetamapFromProfile()
        {
            using var service = Harness.StartService(out _);
            ToLogin();
            // UserData and a 300-point Sebium level are set directly instead of signing in, so the
            // profile has values to show.
            TV_StaticSettings.UserData = new dtTV_UserData { IdDoctor = 2, Name = "Luis", LastName = "Perez", Speciality = "Pediatria", UserName = "drperez" };
            TV_Database.Instance.GameData.AddOrUpdateLevel(EnumTV_Spectrum.Sebium, 5, 1, 20f, 300, EnumTV_GameLevel.One, EnumTV_LevelStars.OneStar);
            // TV_Profile is the scene enum value, and the level it loads is TV_Profile_Phase3.
            WrapperReference.ChangeScene(NEnumScenes.TV_Profile);
            Assert.True(Reached("TV_Profile_Phase3"));
            Harness.Frames(2);
            Assert.Equal(new[] { "Luis Perez", "Pediatria", "300" }, new[] { "txt_ProfileName", "txt_ProfileSpeciality", "txt_ProfileScore" }.Select(n => GameObject.Find(n).GetComponent<TextMesh>().text));
            Click("btn_ProfileBack");
            Assert.True(Reached("TV_Metamap"));
            // Two frames let the metamap start its transition before its state is read.
            Harness.Frames(2);
            Assert.Equal("AC_Metamap_Transition_appear", GameObject.Find("GOP_Metamap").GetComponent<NAnimationController>().CurrentState);
        }
    }
}
