/*
 * One stored result for a game level of a spectrum. Instanced marks a real record, and Empty, with
 * every field at its default, is what lookups return when nothing matches.
 */
using System;
using Scripts.com.game.rentevel.data;

namespace Scripts.com.game.rentevel.database.game_data
{
    [Serializable]
    public struct dtTV_DBLevel
    {
        private static dtTV_DBLevel M_Empty = new dtTV_DBLevel();

        public bool Instanced;
        
        public int                  Score;
        public int                  GoodAnswers;
        public int                  BadAnswers;
        public float                TimePlayed;
        public EnumTV_LevelStars    LevelStars;
        public EnumTV_GameLevel     GameLevel;

        public Int32 ProcessedDate;
        
        public static dtTV_DBLevel Empty
        {
            get { return M_Empty; }
        }
    }
}
