/*
 * In-game unlock "Entertainment", whose condition is a ProjectCompletedCondition for "Circus". It
 * is linked to the Entertainment achievement and sets no unlockable.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class Entertainment: Unlockable<InGameUnlockCondition>
    {
        public Entertainment()
            : base("Entertainment")
        {
            Condition = new ProjectCompletedCondition("Circus");
            Achievement =
                Model.Achievements.Entertainment;
        }
    }
}
