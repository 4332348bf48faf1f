/*
 * A player's highscore entry. CompareTo orders by Score descending, so Array.Sort places the
 * highest score first; equal scores compare as 0 and may end up in any order.
 */
using System;
using Scripts.com.game.rentevel.data;

namespace Scripts.com.game.rentevel.database.game_data
{
    public struct dtTV_DBUserScore : IComparable<dtTV_DBUserScore>
    {
        public string   UserName;
        public string   Name;
        public string   LastName;
        public string   Sex;
        public int      Score;

        #region IComparable<dtTV_DBUserScore> Members

        public int CompareTo(dtTV_DBUserScore other)
        {
            if (Score > other.Score)
            {
                return -1;
            }
            else if (Score == other.Score)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// The explicit interface member forwards to the public CompareTo, so both give the same
        /// order.
        /// </summary>
        int IComparable<dtTV_DBUserScore>.CompareTo(dtTV_DBUserScore other)
        {
            return CompareTo(other);
        }

        #endregion
    }
}
