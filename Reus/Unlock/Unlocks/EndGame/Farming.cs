/*
 * In-game unlock "Farming", conditioned on a ProjectCompletedCondition for "Granary" and tied to
 * the Farming achievement, with no unlockable set.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class Farming: Unlockable<InGameUnlockCondition>
    {
        public Farming()
            : base("Farming")
        {
            Condition = new ProjectCompletedCondition("Granary");
            Achievement = Model.Achievements.Farming;
        }
    }
}
