/*
 * In-game unlock "Machinery", conditioned on a ProjectCompletedCondition for the "Factory" project
 * and tied to the Machinery achievement, with no unlockable set.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.IO;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class Machinery: Unlockable<InGameUnlockCondition>
    {
        public Machinery() : base("Machinery")
        {
            Condition = new ProjectCompletedCondition("Factory");
            Achievement = Model.Achievements.Machinery;
        }
    }
}
