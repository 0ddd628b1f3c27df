/*
 * In-game unlock "Modern Medicine", conditioned on a ProjectCompletedCondition for "Apothecary"
 * and tied to the Modern_Medicine achievement, with no unlockable set.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class ModernMedicine: Unlockable<InGameUnlockCondition>
    {
        public ModernMedicine()
            : base("Modern Medicine")
        {
            Condition = new ProjectCompletedCondition("Apothecary");
            Achievement = Model.Achievements.Modern_Medicine;
        }
    }
}
