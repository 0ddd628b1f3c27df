/*
 * In-game unlock "Universal Healthcare", whose condition is a ProjectCompletedCondition for
 * "Hospital". It is linked to the Universal_Healthcare achievement and sets no unlockable.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class UniversalHealthcare: Unlockable<InGameUnlockCondition>
    {
        public UniversalHealthcare()
            : base("Universal Healthcare")
        {
            Condition = new ProjectCompletedCondition("Hospital");
            Achievement = Model.Achievements.Universal_Healthcare;
        }
    }
}
