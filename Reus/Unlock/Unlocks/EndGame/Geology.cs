/*
 * In-game unlock "Geology", conditioned on a ProjectCompletedCondition for "Geologist" and tied to
 * the Geology achievement, with no unlockable set.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class Geology: Unlockable<InGameUnlockCondition>
    {
        public Geology()
            : base("Geology")
        {
            Condition = new ProjectCompletedCondition("Geologist");
            Achievement = Model.Achievements.Geology;
        }
    }
}
