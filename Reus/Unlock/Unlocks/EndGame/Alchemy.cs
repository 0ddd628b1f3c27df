/*
 * In-game unlock for the Alchemy achievement, met when a challenge named Alchemist completes, with
 * the name compared ignoring case.
 */
using Reus.Model;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
  internal class Alchemy : Unlockable<InGameUnlockCondition>
  {
    public Alchemy() : base("Alchemy")
    {
      Condition = new ProjectCompletedCondition("Alchemist");

      Achievement = Achievements.Alchemy;

    }
  }
}
