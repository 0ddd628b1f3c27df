/*
 * In-game unlock "Sailing", whose condition is a ProjectCompletedCondition for "Fishing Docks". It
 * is linked to the Sailing achievement and sets no unlockable.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class Sailing: Unlockable<InGameUnlockCondition>
    {
        public Sailing()
            : base("Sailing")
        {
            Condition = new ProjectCompletedCondition("Fishing Docks");
            Achievement =
                Model.Achievements.Sailing;
        }
    }
}
