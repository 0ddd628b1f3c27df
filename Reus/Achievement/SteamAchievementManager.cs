/*
 * Builds a SteamAchievement for each value of enum T except one excluded value, and finds them by
 * enum value or by name regardless of letter case. The constructor subscribes to the
 * stats-received event and requests current stats. When a successful reply for this app arrives,
 * every achievement reads its state, IsLoaded becomes true and Loaded is raised. Until then,
 * achievement changes, including those made by Reset, are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Reus.IO;
using Steamworks;

namespace Reus.Achievement;

internal class SteamAchievementManager<T> : IAchievementManager<T>, IAchievementManager, IEnumerable<IAchievement>, IEnumerable<IAchievement<T>>, IEnumerable
{
    private readonly ulong appId;
    private readonly Dictionary<T, SteamAchievement<T>> achievements;
    private readonly Dictionary<string, SteamAchievement<T>> name2Achievement;
    private bool isLoaded;

    /// <summary>
    /// The ignore value gets no achievement, so looking it up by value or by name throws
    /// KeyNotFoundException.
    /// </summary>
    public SteamAchievementManager(T ignore)
    {
        // The app id is kept so that replies for other apps can be filtered out in
        // OnUserStatsReceived.
        appId = Steam.GetAppID();
        achievements = new Dictionary<T, SteamAchievement<T>>();
        name2Achievement = new Dictionary<string, SteamAchievement<T>>(StringComparer.InvariantCultureIgnoreCase);
        foreach (T name in Enum.GetValues(typeof(T)))
        {
            if (!Equals(name, ignore))
            {
                SteamAchievement<T> achievement = new SteamAchievement<T>(name, this);
                achievements.Add(name, achievement);
                name2Achievement.Add(name.ToString(), achievement);
            }
        }
        // Subscribing before the request means a handler is already in place when the reply is
        // delivered.
        Steam.SteamUserStatsReceivedEvent += OnUserStatsReceived;
        RequestStats();
    }

    public event EventHandler Loaded;

    public event EventHandler<AchievementUnlockedEventArgs> AchievementUnlocked;

    public bool IsLoaded
    {
        get { return isLoaded; }
    }

    public IAchievement this[string name]
    {
        get { return name2Achievement[name]; }
    }

    IAchievement<T> IAchievementManager<T>.this[T name]
    {
        get { return achievements[name]; }
    }

    private bool RequestStats()
    {
        // The constructor discards this result; loading depends only on the stats-received event.
        return Steam.Stats.RequestCurrentStats();
    }

    private void OnUserStatsReceived(object sender, StatsReceivedEventArgs e)
    {
        // Only a reply for this app with result code 1, Steam's OK result, loads the achievements.
        // Any other reply leaves IsLoaded unchanged.
        if (appId == e.gameId && e.resultCode == 1)
        {
            foreach (SteamAchievement<T> achievement in achievements.Values)
            {
                achievement.Initialize();
            }
            // The flag is set only after every achievement has read its state, so no setter writes
            // to Steam early. A later successful reply reinitializes every achievement and raises
            // Loaded again.
            isLoaded = true;
            OnLoaded();
        }
    }

    public IEnumerator<IAchievement<T>> GetEnumerator()
    {
        return achievements.Values.Cast<IAchievement<T>>().GetEnumerator();
    }

    IEnumerator<IAchievement> IEnumerable<IAchievement>.GetEnumerator()
    {
        return GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public void Reset()
    {
        // Clears each achievement through its setter, so each one is cleared and committed
        // separately. Achievements that are already clear are skipped, as are all of them before
        // stats have loaded.
        foreach (SteamAchievement<T> achievement in achievements.Values)
        {
            achievement.IsSet = false;
        }
    }

    public void Deserialize(TokenList definitions)
    {
    }

    internal virtual void OnAchievementUnlocked(SteamAchievement<T> achievement)
    {
        // Copying the delegate keeps the null check and the call on the same handler list.
        EventHandler<AchievementUnlockedEventArgs> handler = AchievementUnlocked;
        if (handler != null)
        {
            handler(this, new AchievementUnlockedEventArgs(achievement));
        }
    }

    protected virtual void OnLoaded()
    {
        EventHandler handler = Loaded;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }
}
