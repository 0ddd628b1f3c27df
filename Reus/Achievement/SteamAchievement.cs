/*
 * Mirrors one Steam achievement, named by the text of enum value T. Initialize copies the set flag
 * and unlock time from Steam once the manager has received stats. After that, assigning IsSet
 * sends the change to Steam and commits it, and an unlock also raises the manager's event.
 * IndicateProgress passes progress straight to Steam.
 */
using System;
using Steamworks;

namespace Reus.Achievement;

internal class SteamAchievement<T> : IAchievement<T>, IAchievement
{
    private readonly SteamAchievementManager<T> manager;
    private bool isSet;
    private DateTime unlockedTime;

    internal SteamAchievement(T name, SteamAchievementManager<T> manager)
    {
        this.manager = manager;
        Name = name;
    }

    public T Name { get; private set; }

    string IAchievement.Name
    {
        get { return Name.ToString(); }
    }

    public bool IsSet
    {
        get { return isSet; }
        set
        {
            // Changes are dropped until the manager has loaded stats, so nothing is sent to Steam
            // before the current values are known.
            if (isSet != value && manager.IsLoaded)
            {
                isSet = value;
                if (isSet)
                {
                    Steam.Stats.SetAchievement(Name.ToString());
                    // The time recorded here is the local clock time, whereas Initialize builds
                    // the time from Steam's seconds count.
                    unlockedTime = DateTime.Now;
                    manager.OnAchievementUnlocked(this);
                }
                else
                {
                    Steam.Stats.ClearAchievement(Name.ToString());
                }
                // Commits after both set and clear, so each change is stored on its own.
                Steam.Stats.CommitStats();
            }
        }
    }

    public DateTime UnlockedTime
    {
        get { return unlockedTime; }
    }

    public void IndicateProgress(int current, int maximum)
    {
        // Casting to uint turns a negative value into a large number.
        Steam.Stats.IndicateAchievementProgress(Name.ToString(), (uint)current, (uint)maximum);
    }

    public override string ToString()
    {
        return string.Format("{0} {1}", Name, IsSet ? "(Set)" : string.Empty);
    }

    internal void Initialize()
    {
        uint unlockSeconds;
        Steam.Stats.GetAchievementAndUnlockTime(Name.ToString(), out isSet, out unlockSeconds);
        if (isSet)
        {
            // Steam gives seconds counted from the Unix epoch built here. For example, 86400
            // seconds gives midnight of the following day.
            unlockedTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            unlockedTime = unlockedTime.AddSeconds(unlockSeconds);
            return;
        }
        // An achievement that is not set gets a time of zero ticks, which is DateTime.MinValue.
        unlockedTime = new DateTime(0L);
    }
}
