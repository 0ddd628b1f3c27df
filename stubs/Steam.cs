// Stand-in for the Steam client (Steamworks.Steam): a sign-in, stats and overlay service that
// can't be had here. One local user is signed in, the game language is English, stats and
// achievements are kept in memory, requesting stats raises SteamUserStatsReceivedEvent, and web
// pages asked for are recorded and printed to the standard output, not opened.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class Steam
    {
        private static bool initialized;

        public static event EventHandler<StatsReceivedEventArgs> SteamUserStatsReceivedEvent;

        public static SteamStats Stats { get; } = new SteamStats();

        public static List<string> ActivatedWebPages { get; } = new List<string>();

        public static bool Initialize()
        {
            initialized = true;
            return true;
        }

        public static void Shutdown()
        {
            initialized = false;
        }

        public static void Update()
        {
        }

        public static uint GetUserAccountID()
        {
            return initialized ? 1u : 0u;
        }

        public static ulong GetAppID()
        {
            return 1;
        }

        public static string GetCurrentGameLanguage()
        {
            return "english";
        }

        public static void ActivateWebPage(string url)
        {
            ActivatedWebPages.Add(url);
            Console.WriteLine("Steam overlay: web page " + url);
        }

        internal static void RaiseStatsReceived()
        {
            SteamUserStatsReceivedEvent?.Invoke(null, new StatsReceivedEventArgs(GetAppID(), 1, GetUserAccountID()));
        }
    }

    public class SteamStats
    {
        private readonly Dictionary<string, DateTime> achieved = new Dictionary<string, DateTime>();
        private readonly Dictionary<string, (uint Current, uint Maximum)> progress = new Dictionary<string, (uint, uint)>();

        public bool RequestCurrentStats()
        {
            Steam.RaiseStatsReceived();
            return true;
        }

        public bool SetAchievement(string name)
        {
            achieved[name] = DateTime.Now;
            return true;
        }

        public bool ClearAchievement(string name)
        {
            return achieved.Remove(name);
        }

        public bool CommitStats()
        {
            return true;
        }

        public bool IndicateAchievementProgress(string name, uint current, uint maximum)
        {
            progress[name] = (current, maximum);
            return true;
        }

        public bool GetAchievementAndUnlockTime(string name, out bool isSet, out uint unlockSeconds)
        {
            isSet = achieved.TryGetValue(name, out DateTime time);
            unlockSeconds = isSet ? (uint)new DateTimeOffset(time).ToUnixTimeSeconds() : 0u;
            return true;
        }
    }

    /// <summary>A leaderboard as the stand-in knows it: its request and the entries kept for it.</summary>
    public class Leaderboard
    {
        public LeaderboardInfo info;
        public List<int> scores = new List<int>();
    }
}
