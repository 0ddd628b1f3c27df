/*
 * Tracks one achievement stored on the local machine, named by an enum value T. Assigning a new
 * IsSet value records the unlock time, notifies the owning manager, and has the manager save every
 * achievement. Initialize restores state from a saved dictionary. Serialize appends this
 * achievement's state to the list that the manager writes out.
 */
using System;
using Reus.IO;

namespace Reus.Achievement.Local;

internal class LocalAchievement<T> : IAchievement<T>, IAchievement
{
    private readonly LocalAchievementManager<T> manager;
    private bool isSet;
    private DateTime unlockedTime;

    internal LocalAchievement(T name, LocalAchievementManager<T> manager)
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
            // Only a real change goes through, so assigning the current value neither raises the
            // event nor rewrites the file. Changes are also dropped while the manager reports that
            // it is not loaded.
            if (isSet != value && manager.IsLoaded)
            {
                isSet = value;
                if (isSet)
                {
                    unlockedTime = DateTime.Now;
                    manager.OnAchievementUnlocked(this);
                }
                // Runs for both set and clear, so a cleared achievement is saved as well.
                manager.Serialize();
            }
        }
    }

    public DateTime UnlockedTime
    {
        get { return unlockedTime; }
    }

    public void IndicateProgress(int current, int maximum)
    {
    }

    public override string ToString()
    {
        return string.Format("{0} {1}", Name, IsSet ? "(Set)" : string.Empty);
    }

    internal void Initialize(TokenDictionary definition)
    {
        // Missing keys fall back to not set and a binary time of 0, which FromBinary turns into
        // DateTime.MinValue. No event is raised here.
        isSet = definition.GetValue<bool>("IsSet", false);
        unlockedTime = DateTime.FromBinary(definition.GetValue<long>("UnlockedTime", 0L));
    }

    internal void Serialize(TokenList token)
    {
        TokenDictionary definition = new TokenDictionary();
        // The enum name is written so that Deserialize can find this achievement again through the
        // manager's name lookup. ToBinary keeps the DateTime Kind for FromBinary to restore.
        definition["Name"] = new TokenValue(Enum.GetName(typeof(T), Name));
        definition["IsSet"] = new TokenValue(IsSet);
        definition["UnlockedTime"] = new TokenValue(UnlockedTime.ToBinary());
        token.Add(definition);
    }
}
