/*
 * In-game unlock "Traditional Medicine", conditioned on a ProjectCompletedCondition for "Druid"
 * and tied to the Traditional_Medicine achievement, with no unlockable set.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class TraditionalMedicine: Unlockable<InGameUnlockCondition>
    {
        public TraditionalMedicine()
            : base("Traditional Medicine")
        {
            Condition = new ProjectCompletedCondition("Druid");
            Achievement = Model.Achievements.Traditional_Medicine;
        }
    }
}
