/*
 * Event data that wraps one Leaderboard value, stored as given with no null check.
 */
using System;

namespace Steamworks
{
    public class LeaderboardEventArgs : EventArgs
    {
        public Leaderboard requestData;

        public LeaderboardEventArgs(Leaderboard requestData)
        {
            this.requestData = requestData;
        }
    }
}
