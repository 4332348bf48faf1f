/*
 * Holds the signed-in player's results as a list of dtTV_DBSpectrum entries, at most one per
 * spectrum, each with its per-level records. ParseGameDataFromDatabase fills that list from a
 * response object, then saves it through NPersistence_Manager under the user name in
 * TV_StaticSettings. AddOrUpdateLevel records a new result in place. Lookups go through
 * ExistsSpectrum, and its index is used to store each modified struct copy back. Data leaves as a
 * hex dump of one spectrum or as comma-joined columns per field. Free nulls both references, so it
 * has to be the last call.
 */
using System.Collections.Generic;
using System.Linq;
using Scripts.com.game.trivia_engine.configuration;
using Scripts.com.game.rentevel.persistence;
using Scripts.com.game.rentevel.data;
using Assets.Scripts.com.dravazo.framework;
using Assets.Scripts.com.dravazo.framewok.utils;

namespace Scripts.com.game.rentevel.database.game_data
{
    public class TV_DatabaseGameData
    {
        /// <summary>
        /// Only used as the starting capacity of mSpectrums; it matches the twelve Spectrum_N
        /// fields read in the user_game_data branch.
        /// </summary>
        private const int   M_TOTAL_SPECTRUM                        = 12;

        private const string M_GD_1 = "gd_1";
        private const string M_GD_2 = "gd_2";
        private const string M_GD_3 = "gd_3";
        private const string M_GD_4 = "gd_4";
        private const string M_GD_5 = "gd_5";
        private const string M_GD_6 = "gd_6";
        private const string M_GD_7 = "gd_7";
        private const string M_GD_8 = "gd_8";
        private const string M_GD_9 = "gd_9";
        private const string M_GD_10 = "gd_10";
        private const string M_GD_11 = "gd_11";
        private const string M_GD_12 = "gd_12";

        private TV_Database mDatabase;
        /// <summary>
        /// One entry per spectrum, found by ExistsSpectrum through Spectrum with Instanced set. The
        /// entries are structs, so a changed copy has to be stored back by index.
        /// </summary>
        private List<dtTV_DBSpectrum> mSpectrums;


        public TV_DatabaseGameData(TV_Database database)
        {
            mDatabase = database;
            mSpectrums = new List<dtTV_DBSpectrum>(M_TOTAL_SPECTRUM);
        }

        /// <summary>
        /// Two input forms are accepted. With a "user_game_data" property, its twelve spectra are
        /// copied in whole. Otherwise each numbered row is one level result, rows for the same
        /// spectrum are merged, and each merged spectrum then replaces the matching list entry.
        /// Nothing is persisted when the list ends up empty.
        /// </summary>
        public void ParseGameDataFromDatabase(NDynamicObject game_data_parameters)
        {
            Dictionary<EnumTV_Spectrum, dtTV_DBSpectrum> tvSpectrumResult = new Dictionary<EnumTV_Spectrum, dtTV_DBSpectrum>();

            bool compatible_offline = game_data_parameters.HasProperty("user_game_data");

            if (compatible_offline)
            {
                dtTV_UserGameData userGameData = game_data_parameters.Read<dtTV_UserGameData>("user_game_data");
                AddLevelFromDatabase(ref userGameData.Spectrum_1);
                AddLevelFromDatabase(ref userGameData.Spectrum_2);
                AddLevelFromDatabase(ref userGameData.Spectrum_3);
                AddLevelFromDatabase(ref userGameData.Spectrum_4);
                AddLevelFromDatabase(ref userGameData.Spectrum_5);
                AddLevelFromDatabase(ref userGameData.Spectrum_6);
                AddLevelFromDatabase(ref userGameData.Spectrum_7);
                AddLevelFromDatabase(ref userGameData.Spectrum_8);
                AddLevelFromDatabase(ref userGameData.Spectrum_9);
                AddLevelFromDatabase(ref userGameData.Spectrum_10);
                AddLevelFromDatabase(ref userGameData.Spectrum_11);
                AddLevelFromDatabase(ref userGameData.Spectrum_12);
            }
            else
            {
                // Rows are read under the keys "0", "1", and so on. The bound stops one short of
                // PropertyCount, so the object is expected to hold one property besides the rows,
                // such as the "username" entry that TV_WR_GetGameData adds.
                for (int i = 0; i < game_data_parameters.PropertyCount - 1; ++i)
                {
                    Dictionary<string, object> tvParse = game_data_parameters.Read<Dictionary<string, object>>(i.ToString());
                    int bad_answers = int.Parse(tvParse["BadAnswers"].ToString());
                    int good_answers = int.Parse(tvParse["GoodAnswers"].ToString());
                    // Parsed as a decimal with NumberStyles.Float so values in exponent form are
                    // accepted, then truncated: "5.1E+8" becomes 510000000.
                    int processed_date = (int)decimal.Parse(tvParse["ProcessedDate"].ToString(), System.Globalization.NumberStyles.Float);
                    string spectrum_name = tvParse["SpectrumName"].ToString();
                    // The parsed number is narrowed to byte before the enum cast, so only its low
                    // eight bits survive: 258 becomes 2.
                    EnumTV_LevelStars level_stars = (EnumTV_LevelStars)(byte)int.Parse(tvParse["LevelStarsType"].ToString());
                    EnumTV_GameLevel game_level = (EnumTV_GameLevel)(byte)int.Parse(tvParse["GameLevelType"].ToString());
                    EnumTV_Spectrum spectrum_type = (EnumTV_Spectrum)int.Parse(tvParse["SpectrumType"].ToString());
                    float time_played = float.Parse(tvParse["TimePlayed"].ToString());
                    int total_score = int.Parse(tvParse["TotalScore"].ToString());

                    dtTV_DBSpectrum tvSpectrum;

                    // Rows for a spectrum seen before reuse its struct. Inside it, a row whose
                    // game level is already present overwrites that level, so the last row for a
                    // level wins.
                    if (!tvSpectrumResult.ContainsKey(spectrum_type))
                    {
                        tvSpectrum = dtTV_DBSpectrum.Create(spectrum_type);
                    }
                    else
                    {
                        tvSpectrum = tvSpectrumResult[spectrum_type];
                    }

                    //los niveles que alamacenen son los más importantes por lo que mientras tanto
                    //vamos metiendo en la lista.
                    tvSpectrum.AddOrUpdateLevel(good_answers,
                                                    bad_answers,
                                                    time_played,
                                                    total_score,
                                                    processed_date,
                                                    game_level,
                                                    level_stars);

                    // Stores the struct back, which is what adds a spectrum the first time it is
                    // met.
                    tvSpectrumResult[spectrum_type] = tvSpectrum;
                }

                // Each merged spectrum replaces the whole list entry for that spectrum, so levels
                // held earlier for it but absent from the rows are dropped.
                for (int i = 0; i < tvSpectrumResult.Keys.Count; ++i)
                {
                    EnumTV_Spectrum enumSpectrum = tvSpectrumResult.Keys.ElementAt(i);
                    dtTV_DBSpectrum tvSpectrum = tvSpectrumResult[enumSpectrum];
                    AddLevelFromDatabase(ref tvSpectrum);
                }
 
            }


            // An empty result leaves persistence untouched. Otherwise the full list, including
            // spectra not in this response, is saved for the signed-in user.
            if (mSpectrums.Count > 0)
            {
                NPersistence_General persistenceData = NPersistence_Manager.Instance.General;
                persistenceData.AddUserGameDataToPersistence(TV_StaticSettings.UserData.UserName, mSpectrums);
                NPersistence_Manager.Instance.General = persistenceData;
                NPersistence_Manager.Instance.Save();
            }
        }

        /// <summary>
        /// Replaces the list entry for the same spectrum with the given value, or appends it when
        /// none exists; the argument is only read.
        /// </summary>
        private void AddLevelFromDatabase(ref dtTV_DBSpectrum spectrum_data)
        {
            int i = -1;

            if (!ExistsSpectrum(spectrum_data.Spectrum, out i))
            {
                mSpectrums.Add(spectrum_data);
            }
            else
            {
                mSpectrums[i] = spectrum_data;
            }
        }

        /// <summary>
        /// Añade el nivel recibido como parámetro de acuerdo a la siguiente mecánica: si en la lista 
        /// ya existe el nivel (level_id == mLevels[i].LevelId) 
        /// si el nivel ya existe sobreescribe los datos consonantado ya obtenidos.        
        /// </summary>
        public void AddOrUpdateLevel(EnumTV_Spectrum spectrum, int correctAnswers, int incorrectAnswers, float timeSpent, int score, EnumTV_GameLevel game_level, EnumTV_LevelStars star)
        {
            // If the spectrum is missing, a new one is created holding this single level. If it is
            // present, the level is added or overwritten inside a copy, which is then stored back
            // at the same index. Either way the level is stamped with the current time.
            int i = -1;

            if (!ExistsSpectrum(spectrum, out i))
            {
                dtTV_DBSpectrum newspec = dtTV_DBSpectrum.Create(spectrum);
                newspec.AddOrUpdateLevel(correctAnswers, incorrectAnswers, timeSpent, score, game_level, star);
                mSpectrums.Add(newspec);
            }
            else
            {
                dtTV_DBSpectrum oldspect = mSpectrums[i];
                oldspect.AddOrUpdateLevel(correctAnswers, incorrectAnswers, timeSpent, score, game_level, star);
                mSpectrums[i] = oldspect;
            }
        }

        /// <summary>
        /// Returns the first instanced entry for spec, or dtTV_DBSpectrum.Empty (Instanced false,
        /// Levels null) when there is none, so callers check Instanced before touching Levels.
        /// </summary>
        public dtTV_DBSpectrum GetSpectrumGameData(EnumTV_Spectrum spec)
        {
            dtTV_DBSpectrum result = dtTV_DBSpectrum.Empty;

            for (int i = 0; i < mSpectrums.Count; ++i)
            {
                dtTV_DBSpectrum gameData = mSpectrums[i];

                if (gameData.Instanced && gameData.Spectrum == spec)
                {
                    result = gameData;
                    break;
                }
            }

            return result;
        }

        public bool ExistsSpectrum(EnumTV_Spectrum spectrum)
        {
            int i = -1;
            return ExistsSpectrum(spectrum, out i);
        }
        
        /// <summary>
        /// Linear search for the first entry that is instanced and matches spec; index stays -1
        /// when nothing matches.
        /// </summary>
        public bool ExistsSpectrum(EnumTV_Spectrum spec, out int index)
        {
            index = -1;
            bool result = false;

            for (int i = 0; i < mSpectrums.Count; ++i)
            {
                dtTV_DBSpectrum gameData = mSpectrums[i];

                if (gameData.Instanced && gameData.Spectrum == spec)
                {
                    result = true;
                    index = i;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Hex text of the marshalled struct for spec, or an empty string when the spectrum is not
        /// held.
        /// </summary>
        public string GetDataStreamInString(EnumTV_Spectrum spec)
        {
            string result = string.Empty;
            int index = -1;
            if (ExistsSpectrum(spec, out index))
            {
                dtTV_DBSpectrum db_spectrum = mSpectrums[index];
                result = GetHexDataFromSpectrumData(db_spectrum);
            }
            return result;
        }

        /// <summary>
        /// Flattens one held spectrum into parallel comma-joined strings, one value per level in
        /// list order: levels scoring 10 and 25 give score "10,25". Enums are written as their byte
        /// value and TimePlayed with the invariant culture, so a decimal point never collides with
        /// the comma separator. An absent spectrum leaves spectrumType at -1 and the strings empty.
        /// </summary>
        public void GetDataStreamInString_AWS(EnumTV_Spectrum spec, out string userName, out int spectrumType, out string gameLevelType, out string score, out string goodAnwsers, out string badAnswers, out string timePlayed, out string levelStarsType, out string processedDate)
        {
            spectrumType = -1;
            userName = TV_StaticSettings.UserName_SignedIn;
            gameLevelType = string.Empty;
            score = string.Empty;
            goodAnwsers = string.Empty;
            badAnswers = string.Empty;
            timePlayed = string.Empty;
            levelStarsType = string.Empty;
            processedDate = string.Empty;
            int index = -1;
            if (ExistsSpectrum(spec, out index))
            {
                dtTV_DBSpectrum db_spectrum = mSpectrums[index];
                if (db_spectrum.Instanced)
                {
                    spectrumType = (int)db_spectrum.Spectrum;

                    for (int i = 0; i < db_spectrum.Levels.Count; ++i)
                    {
                        dtTV_DBLevel db_level = db_spectrum.Levels[i];
                        gameLevelType       += (byte)db_level.GameLevel + ",";
                        score               += db_level.Score + ",";
                        goodAnwsers         += db_level.GoodAnswers + ",";
                        badAnswers          += db_level.BadAnswers + ",";
                        timePlayed          += db_level.TimePlayed.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
                        levelStarsType      += (byte)db_level.LevelStars + ",";
                        processedDate       += db_level.ProcessedDate + ",";
                    }

                    // Drops the trailing comma. This needs at least one level: with an empty
                    // Levels list the strings are empty and Substring(0, -1) throws
                    // ArgumentOutOfRangeException.
                    gameLevelType   = gameLevelType.Substring(0, gameLevelType.Length - 1);
                    score           = score.Substring(0, score.Length - 1);
                    goodAnwsers     = goodAnwsers.Substring(0, goodAnwsers.Length - 1);
                    badAnswers      = badAnswers.Substring(0, badAnswers.Length - 1);
                    timePlayed      = timePlayed.Substring(0, timePlayed.Length - 1);
                    levelStarsType  = levelStarsType.Substring(0, levelStarsType.Length - 1);
                    processedDate   = processedDate.Substring(0, processedDate.Length - 1);
                }
            }
        }

        /// <summary>
        /// Sums the Score of every level in every held spectrum; entries with a null Levels list
        /// add nothing.
        /// </summary>
        public int Calculate_TotalScoreOfGame()
        {
            int score = 0;

            for (int i = 0; i < mSpectrums.Count; ++i)
            {
                dtTV_DBSpectrum spec = mSpectrums[i];

                if (spec.Levels != null)
                {
                    for (int j = 0; j < spec.Levels.Count; ++j)
                    {
                        dtTV_DBLevel level = spec.Levels[j];
                        score += level.Score;
                    }
                }
            }

            return score;
        }

        public void Free()
        {
            // After this, the instance methods that read mSpectrums would dereference null, so no
            // call may follow.
            mSpectrums  = null;
            mDatabase   = null;
        }

        /// <summary>
        /// Marshals the struct to bytes with NMarshalCommon and formats them as hexadecimal text
        /// through NCommon.
        /// </summary>
        public static string GetHexDataFromSpectrumData(dtTV_DBSpectrum db_spectrum)
        {
            byte[] data = NMarshalCommon.GetByteArrayFromStruct(db_spectrum);
            return NCommon.DataToFormatString(data, NCommon.STRINGFORMAT_HEXADECIMAL);
        }

        /// <summary>
        /// Same flattening as the instance overload, applied to a spectrum passed in rather than
        /// looked up. A value without Instanced gives spectrumType -1 and empty strings, and the
        /// trailing-comma removal needs at least one level.
        /// </summary>
        public static void GetDataStreamInString_AWS(dtTV_DBSpectrum db_spectrum, out string userName, out int spectrumType, out string gameLevelType, out string score, out string goodAnwsers, out string badAnswers, out string timePlayed, out string levelStarsType, out string processedDate)
        {
            spectrumType = -1;
            userName = TV_StaticSettings.UserName_SignedIn;
            gameLevelType = string.Empty;
            score = string.Empty;
            goodAnwsers = string.Empty;
            badAnswers = string.Empty;
            timePlayed = string.Empty;
            levelStarsType = string.Empty;
            processedDate = string.Empty;
            
            if (db_spectrum.Instanced)
            {
                spectrumType = (int)db_spectrum.Spectrum;

                for (int i = 0; i < db_spectrum.Levels.Count; ++i)
                {
                    dtTV_DBLevel db_level = db_spectrum.Levels[i];
                    gameLevelType   += (byte)db_level.GameLevel + ",";
                    score           += db_level.Score + ",";
                    goodAnwsers     += db_level.GoodAnswers + ",";
                    badAnswers      += db_level.BadAnswers + ",";
                    timePlayed      += db_level.TimePlayed.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
                    levelStarsType  += (byte)db_level.LevelStars + ",";
                    processedDate   += db_level.ProcessedDate + ",";
                }

                gameLevelType   = gameLevelType.Substring(0, gameLevelType.Length - 1);
                score           = score.Substring(0, score.Length - 1);
                goodAnwsers     = goodAnwsers.Substring(0, goodAnwsers.Length - 1);
                badAnswers      = badAnswers.Substring(0, badAnswers.Length - 1);
                timePlayed      = timePlayed.Substring(0, timePlayed.Length - 1);
                levelStarsType  = levelStarsType.Substring(0, levelStarsType.Length - 1);
                processedDate   = processedDate.Substring(0, processedDate.Length - 1);
            }
        }

    }
}
