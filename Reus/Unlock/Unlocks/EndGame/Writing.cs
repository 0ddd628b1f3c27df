/*
 * In-game unlock "Writing", whose condition is a ProjectCompletedCondition for "School". It is
 * linked to the Writing achievement and sets no unlockable.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class Writing: Unlockable<InGameUnlockCondition>
    {
        public Writing()
            : base("Writing")
        {
            Condition = new ProjectCompletedCondition("School");
            Achievement = Model.Achievements.Writing;
        }
    }
}
