using System;
using System.IO;
using System.Linq;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.core.system.storage;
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
    /// <summary>The loader of issue 3, booted and driven for these tests.</summary>
    static class SyncLoader
    {
        /// <summary>Boots the loader on a fresh folder, or on the given one.</summary>
        public static string Boot(string folder = null) => Harness.Boot("TV_Loader", null, folder);

        /// <summary>
        /// This is the manager's game-data path under the folder, with the .pxa extension the
        /// storage writes.
        /// </summary>
        public static string SaveFile(string folder) => Path.Combine(folder, NPersistence_Manager.GAME_DATA_FILE_PATH + ".pxa");

        /// <summary>Boots the loader, takes its connection result from it and waits for it.</summary>
        public static bool Connect()
        {
            Boot();
            bool? connected = null;
            // The connection delegate is replaced right after boot, so this method receives the
            // result. The wait fails the test if no answer comes within the default 600 frames.
            TV_Database.Instance.OverrideConnectionDelegate(c => connected = c);
            Assert.True(Harness.Until(() => connected != null));
            return connected.Value;
        }

        /// <summary>The loader's whole start-up sync against the running service: until it has saved, in TV_Login.</summary>
        public static string SyncOnline()
        {
            string folder = Boot();
            // The limit is raised to 900 frames because the sync makes several HTTP requests. Once
            // the save file exists, the loader is expected to have moved on to TV_Login.
            Assert.True(Harness.Until(() => File.Exists(SaveFile(folder)), 900));
            Assert.Equal("TV_Login", Application.loadedLevelName);
            return folder;
        }
    }

    public class SyncLoaderTests
    {
        [Fact]
        public void Online_SyncFillsGeneral_AndSavesIt_ForAFreshManager()
        {
            using var service = Harness.StartService(out _);
            string folder = SyncLoader.SyncOnline();
            NPersistence_General general = NPersistence_Manager.Instance.General;
            Assert.Equal(new[] { "drlopez", "drperez", "drgomez", "drruiz" }, general.Doctors.Select(d => d.UserName));
            Assert.Equal("VISIT01", Assert.Single(general.Spectator).AccessCode);
            Assert.Equal(6, general.InitialConfiguration.QuestionsByLevel);
            Assert.Equal(8, general.SpectrumQuestions.Count);
            Assert.Equal(7, general.SpectrumQuestions.Single(s => s.Spectrum == EnumTV_Spectrum.Sensibio).QuestionGroups.Single(g => g.DifficultyGroup == 3).Count);

            // Harness clears the manager singleton, so this boot builds a new instance that loads
            // the file. The file holds 40 question groups in total across all spectra.
            SyncLoader.Boot(folder);
            NPersistence_Manager fresh = NPersistence_Manager.Instance;
            Assert.True(fresh.HasPersistenceData);
            Assert.Equal(general.Doctors.Select(d => d.UserName), fresh.General.Doctors.Select(d => d.UserName));
            Assert.Equal(40, fresh.General.SpectrumQuestions.Sum(s => s.QuestionGroups.Count));
        }

        [Fact]
        public void ServiceDown_LoaderRetriesOnce_ThenAnswersFromTheSavedData()
        {
            string folder;
            // The service is disposed once the first sync has saved, so the second boot finds it
            // down.
            using (Harness.StartService(out _)) folder = SyncLoader.SyncOnline();
            SyncLoader.Boot(folder);
            Assert.True(Harness.Until(() => Application.loadedLevelName == "TV_Login"));
            // The extra frames leave room for further attempts. Exactly two "Connected: False"
            // lines means one retry after the first failure and no more.
            Harness.Frames(60);
            Assert.Equal(2, Player.Log.Count(l => l.Contains("Connected: False")));
            Assert.Equal(EnumTV_ConnectionStatus.Persistence, TV_StaticSettings.ConnectionStatus);

            string signedIn = null;
            // With the status set to Persistence, both calls are answered from the saved data.
            TV_Database.Instance.SignIn("doctores", "drperez", "perez123", (name, ok) => signedIn = ok ? name : null);
            dtTV_QuestionGroup group = dtTV_QuestionGroup.Empty;
            TV_Database.Instance.DB_GetQuestionsAndAnswers(EnumTV_Spectrum.Sebium, "gama_5", 2, g => group = g);
            Assert.Equal("drperez", signedIn);
            Assert.Equal((EnumTV_Spectrum.Sebium, 2, 7), (group.Spectrum, group.DifficultyGroup, group.Count));

            // AtoDerm level 2 played now (208; the save's user array stands in for an earlier online sign-in)
            // reaches the sheet, which held an older 740, at the next loader sync.
            NPersistence_General general = NPersistence_Manager.Instance.General;
            // General is changed and then assigned back, so the manager holds the emptied user
            // array.
            general.UserGameData = new dtTV_UserGameData[0];
            NPersistence_Manager.Instance.General = general;
            TV_DatabaseGameData played = new TV_DatabaseGameData(TV_Database.Instance);
            played.AddOrUpdateLevel(EnumTV_Spectrum.AtoDerm, 4, 2, 40f, 208, EnumTV_GameLevel.Two, EnumTV_LevelStars.OneStar);
            // This save has no callback and is made while the service is down. Its 208 only
            // reaches the sheet at the next sync below.
            TV_Database.Instance.DB_SaveGameData("usuario", "drperez", "gama_2_data", 208, played.GetDataStreamInString(EnumTV_Spectrum.AtoDerm), null);
            // before encodes the older sheet value, 740 with two stars. It replaces the sample
            // 1250 and empty data cell in drperez's row.
            dtTV_DBSpectrum before = dtTV_DBSpectrum.Create(EnumTV_Spectrum.AtoDerm);
            before.AddOrUpdateLevel(5, 1, 25f, 740, 100, EnumTV_GameLevel.Two, EnumTV_LevelStars.TwoStars);
            using (Harness.StartService(out string sheets))
            {
                string path = Path.Combine(sheets, "usuario.csv");
                File.WriteAllText(path, File.ReadAllText(path).Replace("drperez,1250,,", "drperez,740,," + TV_DatabaseGameData.GetHexDataFromSpectrumData(before)));
                SyncLoader.Boot(folder);
                // Reads the fourth column of the first data row and passes once its level Two
                // score decodes to 208. The sync is given up to 900 frames.
                Assert.True(Harness.Until(() => Game2RecordTests.FromHex(File.ReadAllLines(path)[1].Split(',')[3]).GetLevelGameData(EnumTV_GameLevel.Two).Score == 208, 900));
            }
        }

        /// <summary>gama_1, level 1: the first row has three answers (correct 2), the second four (correct 3).</summary>
        [Fact]
        public void Questions_GroupKeepsTheSheetsAnswersAndCorrectIndex()
        {
            using var service = Harness.StartService(out _);
            // Connect boots the loader first, so the database exists before the question request.
            Assert.True(SyncLoader.Connect());
            dtTV_QuestionGroup group = dtTV_QuestionGroup.Empty;
            TV_Database.Instance.DB_GetQuestionsAndAnswers(EnumTV_Spectrum.Sensibio, "gama_1", 1, g => group = g);
            // The callback runs only after the HTTP reply, so the test polls until the group is
            // filled.
            Assert.True(Harness.Until(() => group.Questions != null));
            Assert.Equal((EnumTV_Spectrum.Sensibio, 1, 7), (group.Spectrum, group.DifficultyGroup, group.Count));
            Assert.Equal(new[] { "Incorrecta 1", "Incorrecta 2", "Correcta" }, group.Questions[0].Answers);
            Assert.Equal(2, group.Questions[0].CorrectIndex);
            Assert.Equal((4, 3), (group.Questions[1].AnswerCount, group.Questions[1].CorrectIndex));
        }

        /// <summary>The rejected request reaches its callback with false instead of throwing on the error text.</summary>
        [Fact]
        public void BadPassword_ConnectionFails_AndALoginReportsFalse()
        {
            using var service = Harness.StartService(out _);
            string settings = Path.Combine(Player.ResourcesRoot, "settings", "tv_database.xml");
            // Only the copied settings file is changed. StartService has already written it, and
            // Connect boots the loader after it.
            File.WriteAllText(settings, File.ReadAllText(settings).Replace("tv-pass", "wrong"));
            Assert.False(SyncLoader.Connect());
            bool? login = null;
            TV_Database.Instance.DB_SpectatorSignIn("visitante", "VISIT01", (ok, data) => login = ok);
            Assert.True(Harness.Until(() => login != null));
            Assert.False(login.Value);
        }

        [Fact]
        public void Connect_WhenConnected_AnswersTheCurrentHandler()
        {
            using var service = Harness.StartService(out _);
            Assert.True(SyncLoader.Connect());
            bool? again = null;
            // A handler set after the connection succeeded gets its answer from Connect at once,
            // with no frames stepped.
            TV_Database.Instance.OverrideConnectionDelegate(c => again = c);
            TV_Database.Instance.Connect();
            Assert.True(again);
        }

        [Fact]
        public void AsyncSave_WritesTheFileBeforeItsCallback()
        {
            // No service is started; only the loader's storage and this test's folder are used.
            string folder = SyncLoader.Boot();
            NStorageFile file = WrapperReference.CreateStorageFile("sync_async");
            file.OpenFile();
            file.Write("key", "value");
            bool done = false;
            // Only the callback sets done, and the file check after the wait shows the write
            // finished before it ran.
            file.SaveFileAsync(() => done = true);
            Assert.True(Harness.Until(() => done));
            Assert.True(File.Exists(Path.Combine(folder, "sync_async.pxa")));
        }
    }
}
