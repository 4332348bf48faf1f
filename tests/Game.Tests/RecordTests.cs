/*
 * Checks where a finished level's result is stored: in the service sheets, in the local save file
 * and in the merge run between the two. Each test wraps a Game2Scene and either plays a
 * one-question level or seeds data by hand. It then reads the CSV sheets through Sheet, the
 * database singleton's game data, or a reloaded save. FromHex turns the packed spectrum progress
 * in the sheets back into a dtTV_DBSpectrum for comparison. Private fields of TV_Database are
 * reached by reflection, to send a batch request directly and to hide the singleton for a while.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using Assets.Scripts.com.dravazo.framewok.utils;
using Scripts.com.game.rentevel.data;
using Scripts.com.game.rentevel.database;
using Scripts.com.game.rentevel.database.game_data;
using Scripts.com.game.rentevel.database.request;
using Scripts.com.game.rentevel.persistence;
using Scripts.com.game.trivia_engine.configuration;
using Xunit;

namespace Game.Tests
{
    public class Game2RecordTests
    {
        /// <summary>
        /// Reverses the sheet encoding: the hex text becomes bytes, and the bytes are marshalled
        /// into the struct.
        /// </summary>
        internal static dtTV_DBSpectrum FromHex(string hex) { return NMarshalCommon.GetStructFromByteArray<dtTV_DBSpectrum>(NCommon.HexaStringToByteArray(hex)); }

        [Fact]
        public void Doctor_ResultReachesGameData_ScoreHistory_AndTheService()
        {
            using (Game2Scene s = new Game2Scene())
            {
                TV_StaticSettings.InitialConfiguration.QuestionsByLevel = 1;
                s.Play();
                s.Answer();
                s.WaitForEnd();
                // The save finishes later, so the test waits for its success line in the log
                // before reading anything.
                Assert.True(s.Until(() => Game2Scene.Logged("DB_SaveGameData was success: True"), true));

                int score = int.Parse(Game2Scene.Text("GO_Text_Score_Value"));
                Assert.Equal(score, TV_Database.Instance.GameData.GetSpectrumGameData(EnumTV_Spectrum.Sensibio).GetLevelGameData(EnumTV_GameLevel.One).Score);
                // Stamped with the time it was played, so a later play orders after it.
                int stamp = TV_Database.Instance.GameData.GetSpectrumGameData(EnumTV_Spectrum.Sensibio).GetLevelGameData(EnumTV_GameLevel.One).ProcessedDate;
                Assert.InRange(new System.DateTime(2000, 1, 1).AddSeconds(stamp), System.DateTime.Now.AddMinutes(-5), System.DateTime.Now);
                // In the doctor's usuario row, column 1 holds the total and column 2 the packed
                // spectrum, and both must carry the new score; the last historial row must begin
                // with the level's record.
                string[] user = s.Sheet("usuario").First(r => r[0] == "drperez");
                Assert.Equal(score.ToString(), user[1]);
                Assert.Equal(score, FromHex(user[2]).GetLevelGameData(EnumTV_GameLevel.One).Score);
                Assert.Equal(new[] { "2", "1", "1", score.ToString(), "3" }, s.Sheet("historial").Last().Take(5));

                // Under a culture that writes decimals with a comma, the level lists stay one value per level.
                TV_DatabaseGameData data = new TV_DatabaseGameData(TV_Database.Instance);
                data.AddOrUpdateLevel(EnumTV_Spectrum.Sensibio, 5, 1, 12.5f, 300, EnumTV_GameLevel.One, EnumTV_LevelStars.OneStar);
                data.AddOrUpdateLevel(EnumTV_Spectrum.Sensibio, 4, 2, 20.25f, 200, EnumTV_GameLevel.Two, EnumTV_LevelStars.None);
                CultureInfo culture = (CultureInfo)CultureInfo.InvariantCulture.Clone(), before = CultureInfo.CurrentCulture;
                culture.NumberFormat.NumberDecimalSeparator = ",";
                string times, staticTimes;
                // The culture is swapped only around the two calls and restored in finally, so a
                // failed call cannot leave it set for later code.
                CultureInfo.CurrentCulture = culture;
                try
                {
                    data.GetDataStreamInString_AWS(EnumTV_Spectrum.Sensibio, out _, out _, out _, out _, out _, out _, out times, out _, out _);
                    TV_DatabaseGameData.GetDataStreamInString_AWS(data.GetSpectrumGameData(EnumTV_Spectrum.Sensibio), out _, out _, out _, out _, out _, out _, out staticTimes, out _, out _);
                }
                finally { CultureInfo.CurrentCulture = before; }
                // The instance and static forms must both write the values with a dot and join
                // them with commas.
                Assert.Equal(("12.5,20.25", "12.5,20.25"), (times, staticTimes));

                // With the service stopped, a save (and the batch save) still answers: false.
                s.StopService();
                // Null means that callback has not answered yet; the wait needs both answers, and
                // both must be false.
                bool? saved = null, batch = null;
                TV_Database.Instance.DB_SaveGameData("usuario", "drperez", "gama_1_data", score, "", ok => saved = ok);
                BindingFlags field = BindingFlags.NonPublic | BindingFlags.Instance;
                // The private Google API package and spreadsheet are read out of the database by
                // reflection, so the batch request can be sent directly through CustomRequestToBD.
                var api = (NGoogleApiPackage)typeof(TV_Database).GetField("mGoogleApi", field).GetValue(TV_Database.Instance);
                var sheet = (NGoogle_Spreadsheet)typeof(TV_Database).GetField("mSpreadsheet", field).GetValue(TV_Database.Instance);
                api.WebRequestSystem.CustomRequestToBD(new TV_WR_SaveBatchGameData(sheet, "usuario", "drperez", score, "", "", "", "", "", "", "", "", "", "", "", "", ok => batch = ok));
                Assert.True(s.Until(() => saved != null && batch != null, true));
                Assert.Equal((false, false), (saved.Value, batch.Value));
            }
        }

        // The column name gama_1_data reaches TV_RentevelGame.ParseSpectrumSheetNameToEnum.
        [Fact]
        public void Persistence_ResultLandsInTheSaveFile()
        {
            using (Game2Scene s = new Game2Scene(false))
            {
                // Persist and SaveQuestions set up the save file and its one question before play.
                Game2Scene.Persist();
                Game2Scene.SaveQuestions(1, 1);
                TV_StaticSettings.InitialConfiguration.QuestionsByLevel = 1;
                s.Play();
                s.Answer();
                s.WaitForEnd();

                int score = int.Parse(Game2Scene.Text("GO_Text_Score_Value"));
                // The reloaded save must hold exactly one user entry, and both its total and its
                // level one score must equal the shown score.
                dtTV_UserGameData saved = Game2Scene.ReloadSave().General.UserGameData.Single();
                Assert.Equal(score, saved.TotalScore);
                Assert.Equal(score, saved.Spectrum_1.GetLevelGameData(EnumTV_GameLevel.One).Score);
            }
        }

        // Sync: the service had a newer level one, the device a level two; the merge goes back
        // through TV_WR_SaveGameData (NPersistence_Manager.AWS_ForceSaveSpectrumToDB).
        [Fact]
        public void Sync_SendsTheMergedProgressBackToTheService()
        {
            using (Game2Scene s = new Game2Scene())
            {
                // The merge must keep the service's level one (50) and the device's level two
                // (20), so the total in the sheet becomes 50 + 20 = 70.
                dtTV_DBSpectrum local = dtTV_DBSpectrum.Create(EnumTV_Spectrum.Sensibio);
                local.AddOrUpdateLevel(1, 5, 30f, 10, 100, EnumTV_GameLevel.One, EnumTV_LevelStars.None);
                local.AddOrUpdateLevel(6, 0, 20f, 20, 100, EnumTV_GameLevel.Two, EnumTV_LevelStars.OneStar);
                dtTV_DBSpectrum service = dtTV_DBSpectrum.Create(EnumTV_Spectrum.Sensibio);
                service.AddOrUpdateLevel(5, 1, 25f, 50, 200, EnumTV_GameLevel.One, EnumTV_LevelStars.TwoStars);
                string path = System.IO.Path.Combine(s.Data, "usuario.csv");
                // The doctor's service row is rewritten to start with a total of 50 and the packed
                // service spectrum.
                System.IO.File.WriteAllText(path, System.IO.File.ReadAllText(path).Replace("drperez,1250,", "drperez,50," + TV_DatabaseGameData.GetHexDataFromSpectrumData(service)));
                NPersistence_General general = NPersistence_Manager.Instance.General;
                general.Doctors = new[] { TV_StaticSettings.UserData };
                general.UserGameData = new[] { new dtTV_UserGameData { UserName = "drperez", TotalScore = 30, Spectrum_1 = local } };
                NPersistence_Manager.Instance.General = general;

                // Asked before the database exists, the run starts once it does; its end is
                // reported after every reply: 40 groups, doctors, visitors, configuration, the user.
                FieldInfo instance = typeof(TV_Database).GetField("M_Instance", BindingFlags.NonPublic | BindingFlags.Static);
                TV_Database database = TV_Database.Instance;
                // With the static instance cleared, the call finds no database; putting it back
                // afterwards lets the chunked update start.
                instance.SetValue(null, null);
                string finished = null;
                NPersistence_Manager.Instance.UpdateFromDatabaseInChunks(() =>
                {
                    NPersistence_General g = NPersistence_Manager.Instance.General;
                    finished = string.Join(",", g.SpectrumQuestions.Sum(q => q.QuestionGroups.Count), g.Doctors.Length, g.Spectator.Length, g.InitialConfiguration.QuestionsByLevel, g.UserGameData[0].TotalScore);
                });
                instance.SetValue(null, database);
                // The test waits first for the merged total in the sheet and then for the
                // completion callback.
                Assert.True(s.Until(() => s.Sheet("usuario").First(r => r[0] == "drperez")[1] == "70", true));
                Assert.True(s.Until(() => finished != null, true));
                Assert.Equal("40,4,1,6,70", finished);

                dtTV_DBSpectrum merged = FromHex(s.Sheet("usuario").First(r => r[0] == "drperez")[2]);
                Assert.Equal(50, merged.GetLevelGameData(EnumTV_GameLevel.One).Score);
                Assert.Equal(20, merged.GetLevelGameData(EnumTV_GameLevel.Two).Score);
            }
        }
    }
}
