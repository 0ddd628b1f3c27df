/*
 * In-game unlock "Lords Of The Sea", whose condition is a ProjectCompletedCondition for "Island
 * Town". It is linked to the Lords_Of_The_Sea achievement and sets no unlockable.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class LordsOfTheSea: Unlockable<InGameUnlockCondition>
    {
        public LordsOfTheSea()
            : base("Lords Of The Sea")
        {
            Condition = new ProjectCompletedCondition("Island Town");
            Achievement =
                Model.Achievements.Lords_Of_The_Sea;
        }
    }
}
