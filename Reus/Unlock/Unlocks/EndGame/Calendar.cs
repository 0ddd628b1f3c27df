/*
 * In-game unlock for the Calendar achievement, met when a challenge named Plantation completes,
 * with the name compared ignoring case.
 */
using Reus.Model;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
  internal class Calendar : Unlockable<InGameUnlockCondition>
  {
    public Calendar() : base("Calendar")
    {
      Condition = new ProjectCompletedCondition("Plantation");

      Achievement = Achievements.Calendar;

    }
  }
}
