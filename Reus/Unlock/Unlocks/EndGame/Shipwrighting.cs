/*
 * In-game unlock "Shipwrighting", conditioned on a ProjectCompletedCondition for the "Harbor"
 * project and tied to the Shipwrighting achievement, with no unlockable set.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class Shipwrighting: Unlockable<InGameUnlockCondition>
    {
        public Shipwrighting()
            : base("Shipwrighting")
        {
            Condition = new ProjectCompletedCondition("Harbor");
            Achievement =
                Model.Achievements.Shipwrighting;
        }
    }
}
