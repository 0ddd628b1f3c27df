/*
 * In-game unlock named "Farming", conditioned on a ProjectCompletedCondition for "Granary" and
 * tied to the Farming achievement, with no unlockable set.
 */
using Reus.Unlock;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Model;

namespace Reus.Unlock.Unlocks.InGame
{
    class PlantationAchievement: Unlockable<InGameUnlockCondition>
    {
        public PlantationAchievement()
            : base("Farming")
        {
            Condition = new ProjectCompletedCondition("Granary");
            Achievement = Model.Achievements.Farming;
        }
    }
}
