/*
 * In-game unlock "Theocracy", whose condition is a ProjectCompletedCondition for "Sacrifice
 * Altar". It is linked to the Theocracy achievement and sets no unlockable.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class Theocracy: Unlockable<InGameUnlockCondition>
    {
        public Theocracy()
            : base("Theocracy")
        {
            Condition = new ProjectCompletedCondition("Sacrifice Altar");
            Achievement = Model.Achievements.Theocracy;

        }
    }
}
