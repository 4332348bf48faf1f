/*
 * One spectrum's level results, with at most one instanced record per game level, because both
 * AddOrUpdateLevel overloads overwrite a matching record instead of adding a second. A usable
 * value comes from Create; the default and Empty values have a null Levels list, which ExistsLevel
 * and AddOrUpdateLevel would dereference. Copies of the struct share one Levels list, so level
 * changes made through any copy show in all of them.
 */
using System;
using System.Collections.Generic;
using Scripts.com.game.rentevel.data;

namespace Scripts.com.game.rentevel.database.game_data
{
    [Serializable]
    public struct dtTV_DBSpectrum
    {
        public bool Instanced;
        public EnumTV_Spectrum Spectrum;
        /// <summary>
        /// Contiene todos los dtTV_Level existentes en el espectro
        /// </summary>
        public List<dtTV_DBLevel> Levels;
        private static dtTV_DBSpectrum M_Empty = new dtTV_DBSpectrum();

        public static dtTV_DBSpectrum Empty
        {
            get { return M_Empty; }
        }

        /// <summary>
        /// Stores a result stamped with the current local time, replacing the record for the same
        /// game level if one exists.
        /// </summary>
        public void AddOrUpdateLevel(  int     correctAnswers           , 
                                       int     incorrectAnswers         , 
                                       float   timeSpent                , 
                                       int     score                    ,                                       
                                       EnumTV_GameLevel  game_level     , 
                                       EnumTV_LevelStars star           )
        {
            dtTV_DBLevel dbLevel;

            dbLevel.GoodAnswers  = correctAnswers;
            dbLevel.BadAnswers   = incorrectAnswers;
            dbLevel.GameLevel    = game_level;
            dbLevel.LevelStars   = star;
            dbLevel.Score        = score;
            dbLevel.TimePlayed   = timeSpent;
            dbLevel.Instanced    = true;
            
            // The "s" format gives yyyy-MM-ddTHH:mm:ss. Splitting on 'T', '-' and ':' and joining
            // the pieces gives yyyyMMddHHmmss, which parses back with fractions of a second
            // dropped. A time one day and ten seconds after midnight of the epoch yields 86410.
            string total_string = DateTime.Now.ToString("s");
            string[] totalSA = total_string.Split('T');
            string[] dateSA = totalSA[0].Split('-');
            string[] timeSA = totalSA[1].Split(':');
            string date_string = dateSA[0] + dateSA[1] + dateSA[2];
            string time_string = timeSA[0] + timeSA[1] + timeSA[2];

            // Seconds since 2000-01-01, so a later play always gets a larger value.
            dbLevel.ProcessedDate = (int)(DateTime.ParseExact(date_string + time_string, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture) - new DateTime(2000, 1, 1)).TotalSeconds;
            int level_index = -1;
            if (!ExistsLevel(game_level, out level_index))
            {
                Levels.Add(dbLevel);
            }
            else
            {                    
                Levels[level_index] = dbLevel;
            }
        }

        /// <summary>
        /// Same replacement rule, but keeps the caller's processedDate, as when rebuilding records
        /// from stored rows.
        /// </summary>
        public void AddOrUpdateLevel(int correctAnswers, int incorrectAnswers, float timeSpent, int score,int processedDate, EnumTV_GameLevel game_level, EnumTV_LevelStars star)
        {
            dtTV_DBLevel dbLevel;

            dbLevel.GoodAnswers  = correctAnswers;
            dbLevel.BadAnswers   = incorrectAnswers;
            dbLevel.GameLevel    = game_level;
            dbLevel.LevelStars   = star;
            dbLevel.Score        = score;
            dbLevel.TimePlayed   = timeSpent;
            dbLevel.Instanced    = true;
            dbLevel.ProcessedDate = processedDate; 
            
            int level_index = -1;
            if (!ExistsLevel(game_level, out level_index))
            {
                Levels.Add(dbLevel);
            }
            else
            {                    
                Levels[level_index] = dbLevel;
            }
        }

        /// <summary>
        /// First instanced record for game_level, or dtTV_DBLevel.Empty when there is none or
        /// Levels is null.
        /// </summary>
        public dtTV_DBLevel GetLevelGameData(EnumTV_GameLevel game_level)
        {
            dtTV_DBLevel result = dtTV_DBLevel.Empty;

            if (Levels != null)
            {
                for (int i = 0; i < Levels.Count; ++i)
                {
                    dtTV_DBLevel gameData = Levels[i];

                    if (gameData.Instanced && gameData.GameLevel == game_level)
                    {
                        result = gameData;
                        break;
                    }
                }
            }

            return result;
        }

        public bool ExistsLevel(EnumTV_GameLevel game_level)
        {
            int i = -1;
            return ExistsLevel(game_level, out i);
        }

        /// <summary>
        /// First instanced record with this game level; index stays -1 when there is none. Requires
        /// a non-null Levels list.
        /// </summary>
        public bool ExistsLevel(EnumTV_GameLevel game_level, out int index)
        {
            index = -1;
            bool result = false;

            for (int i = 0; i < Levels.Count; ++i)
            {
                dtTV_DBLevel gameData = Levels[i];

                if (gameData.Instanced && gameData.GameLevel == game_level)
                {
                    result = true;
                    index = i;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Gives a spectrum an empty, non-null Levels list with Instanced set, which the level
        /// methods need.
        /// </summary>
        public static dtTV_DBSpectrum Create(EnumTV_Spectrum spec)
        {
            dtTV_DBSpectrum dbSpectrum;

            dbSpectrum.Levels   = new List<dtTV_DBLevel>();
            dbSpectrum.Spectrum = spec;
            dbSpectrum.Instanced = true;

            return dbSpectrum;
        }
    }
}
