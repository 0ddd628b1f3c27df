/*
 * In-game unlock "Navigation", whose condition is a ProjectCompletedCondition for "Lighthouse". It
 * is linked to the Navigation achievement and sets no unlockable.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class Navigation: Unlockable<InGameUnlockCondition>
    {
        public Navigation()
            : base("Navigation")
        {
            Condition = new ProjectCompletedCondition("Lighthouse");
            Achievement = Model.Achievements.Navigation;
        }
    }
}
