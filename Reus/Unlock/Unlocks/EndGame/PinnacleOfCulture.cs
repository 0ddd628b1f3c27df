/*
 * In-game unlock "Pinnacle Of Culture", whose condition is a ProjectCompletedCondition for
 * "Opera". It is linked to the Pinnacle_Of_Culture achievement and sets no unlockable.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class PinnacleOfCulture: Unlockable<InGameUnlockCondition>
    {
        public PinnacleOfCulture()
            : base("Pinnacle Of Culture")
        {
            Condition = new ProjectCompletedCondition("Opera");
            Achievement =
                Model.Achievements.Pinnacle_Of_Culture;
        }
    }
}
