/*
 * Holds one LocalAchievement for each value of enum T, and finds them by enum value or by name
 * regardless of letter case. Achievements call back into it to raise AchievementUnlocked and to
 * write all their states to Achievements.srl in the user data folder. Deserialize feeds a token
 * list that was read earlier back into the matching achievements. IsLoaded always returns true, so
 * achievement changes take effect immediately.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Reus.IO;

namespace Reus.Achievement.Local;

internal class LocalAchievementManager<T> : IAchievementManager<T>, IAchievementManager, IEnumerable<IAchievement>, IEnumerable<IAchievement<T>>, IEnumerable
{
    private readonly Dictionary<T, LocalAchievement<T>> achievements;
    private readonly Dictionary<string, LocalAchievement<T>> name2Achievement;

    public LocalAchievementManager()
    {
        achievements = new Dictionary<T, LocalAchievement<T>>();
        // Name lookup ignores letter case, so a saved name that differs only in case still
        // matches. Two enum names that differ only in case would make Add throw.
        name2Achievement = new Dictionary<string, LocalAchievement<T>>(StringComparer.InvariantCultureIgnoreCase);
        foreach (T name in Enum.GetValues(typeof(T)))
        {
            LocalAchievement<T> achievement = new LocalAchievement<T>(name, this);
            achievements.Add(name, achievement);
            // Keys come from ToString, which gives the same text that Serialize writes through
            // Enum.GetName, so saved names and lookup keys agree.
            name2Achievement.Add(name.ToString(), achievement);
        }
    }

    public event EventHandler Loaded;

    public event EventHandler<AchievementUnlockedEventArgs> AchievementUnlocked;

    public bool IsLoaded
    {
        get { return true; }
    }

    public IAchievement this[string name]
    {
        // An unknown name throws KeyNotFoundException rather than returning null.
        get { return name2Achievement[name]; }
    }

    IAchievement<T> IAchievementManager<T>.this[T name]
    {
        get { return achievements[name]; }
    }

    /// <summary>
    /// Rebuilds the list from every achievement on each call, so each IsSet change writes all
    /// states, not only the one that changed.
    /// </summary>
    public void Serialize()
    {
        TokenList list = new TokenList();
        foreach (KeyValuePair<T, LocalAchievement<T>> pair in achievements)
        {
            pair.Value.Serialize(list);
        }

        TokenSerializer serializer = new TokenSerializer();
        serializer.Serialize(Path.Combine(Application.Instance.UserDataFolder, "Achievements.srl"), list);
    }

    public void Deserialize(TokenList definitions)
    {
        foreach (TokenDictionary definition in definitions)
        {
            // Each entry must carry a Name that matches an enum name. A name that is not found
            // throws, and the remaining entries are not processed.
            string name = definition["Name"].GetValue<string>(null);
            name2Achievement[name].Initialize(definition);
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
    }

    internal virtual void OnAchievementUnlocked(LocalAchievement<T> achievement)
    {
        // Copying the delegate first keeps the null check and the call on the same handler list,
        // even if a subscriber detaches in between.
        EventHandler<AchievementUnlockedEventArgs> handler = AchievementUnlocked;
        if (handler != null)
        {
            handler(this, new AchievementUnlockedEventArgs(achievement));
        }
    }
}
