/*
 * Holds an achievement that has no backing store. IsSet only keeps whatever is assigned to it;
 * nothing is saved, no event is raised, and progress is ignored.
 */
using System;

namespace Reus.Achievement.Local;

internal class NullAchievement<T> : IAchievement<T>, IAchievement
{
    public NullAchievement(T name)
    {
        Name = name;
    }

    string IAchievement.Name
    {
        get { return Name.ToString(); }
    }

    public T Name { get; private set; }

    public bool IsSet { get; set; }

    public DateTime UnlockedTime { get; private set; }

    public void IndicateProgress(int current, int maximum)
    {
    }
}
