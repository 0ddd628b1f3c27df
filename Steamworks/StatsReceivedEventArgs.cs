/*
 * Event data holding a game id, an int result code and a user id, each copied unchanged from the
 * constructor arguments.
 */
using System;

namespace Steamworks
{
    public class StatsReceivedEventArgs : EventArgs
    {
        public ulong gameId;
        public int resultCode;
        /// <summary>
        /// This field is a 32-bit uint, while gameId is 64-bit.
        /// </summary>
        public uint steamUserId;

        public StatsReceivedEventArgs(ulong gameId, int resultCode, uint steamUserId)
        {
            this.gameId = gameId;
            this.resultCode = resultCode;
            this.steamUserId = steamUserId;
        }
    }
}
