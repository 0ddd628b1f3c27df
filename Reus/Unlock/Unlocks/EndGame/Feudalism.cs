/*
 * In-game unlock "Feudalism", conditioned on a ProjectCompletedCondition for the "Mill" project
 * and tied to the Feudalism achievement, with no unlockable set.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

 namespace Reus.Unlock.Unlocks.EndGame
{
    class Feudalism: Unlockable<InGameUnlockCondition>
    {
        public Feudalism()
            : base("Feudalism")
        {
            Condition = new ProjectCompletedCondition("Mill");
            Achievement = Model.Achievements.Feudalism;
        }
    }
}
