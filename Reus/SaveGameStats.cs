/*
 * Plain stats kept in a save's table of contents, readable without loading the game.
 */
using System;

namespace Reus
{
    class SaveGameStats
    {
        public TimeSpan PlayTime;
        public int NumCities;
        public float UnlockedProgress;
        public bool IsQuickSave;
        public TimeSpan TimeLimit;

        public bool HasTimeLimit
        {
            get
            {
                // Zero (the default when no limit was saved) and negative spans both count as no
                // limit.
                return TimeLimit > TimeSpan.Zero;
            }
        }
    }
}
