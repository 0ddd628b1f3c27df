/*
 * A value type grouping a leaderboard name with three unsigned numbers, each set directly by the
 * constructor.
 */
namespace Steamworks
{
    public struct LeaderboardInfo
    {
        public string leaderboardName;
        public uint relativeIndex;
        public uint levelNum;
        public uint campaignType;

        /// <summary>
        /// A default instance, made without this constructor, has a null name and all three numbers
        /// zero.
        /// </summary>
        public LeaderboardInfo(string leaderboardName, uint relativeIndex, uint levelNum, uint campaignType)
        {
            this.leaderboardName = leaderboardName;
            this.relativeIndex = relativeIndex;
            this.levelNum = levelNum;
            this.campaignType = campaignType;
        }
    }
}
