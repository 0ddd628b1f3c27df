/*
 * In-game unlock "Fascism", whose condition is a ProjectCompletedCondition for "Barracks". It is
 * linked to the Fascism achievement and sets no unlockable.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class Fascism: Unlockable<InGameUnlockCondition>
    {
        public Fascism()
            : base("Fascism")
        {
            Condition = new ProjectCompletedCondition("Barracks");
            Achievement = Model.Achievements.Fascism;
        }
    }
}
