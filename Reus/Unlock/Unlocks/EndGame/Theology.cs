/*
 * In-game unlock "Theology", conditioned on a ProjectCompletedCondition for the "Temple" project
 * and tied to the Theology achievement, with no unlockable set.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class Theology: Unlockable<InGameUnlockCondition>
    {
        public Theology()
            : base("Theology")
        {
            Condition = new ProjectCompletedCondition("Temple");
            Achievement =
                Model.Achievements.Theology;
        }
    }
}
