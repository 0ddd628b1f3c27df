/*
 * In-game unlock "Paganism", conditioned on a ProjectCompletedCondition for "Shrine" and tied to
 * the Paganism achievement, with no unlockable set.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class Paganism: Unlockable<InGameUnlockCondition>
    {
        public Paganism()
            : base("Paganism")
        {
            Condition = new ProjectCompletedCondition("Shrine");
            Achievement = Model.Achievements.Paganism;
        }
    }
}
