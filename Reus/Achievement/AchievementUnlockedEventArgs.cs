/*
 * Carries the achievement that was just unlocked to handlers of an unlock event.
 */
using System;

namespace Reus.Achievement;

internal class AchievementUnlockedEventArgs : EventArgs
{
    public AchievementUnlockedEventArgs(IAchievement achievement)
    {
        Achievement = achievement;
    }

    public IAchievement Achievement { get; private set; }
}
