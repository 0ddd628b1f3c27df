/*
 * In-game unlock "Currency", whose condition is a ProjectCompletedCondition for "Customs House".
 * It is linked to the Currency achievement and sets no unlockable.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class Currency: Unlockable<InGameUnlockCondition>
    {
        public Currency()
            : base("Currency")
        {
            Condition = new ProjectCompletedCondition("Customs House");
            Achievement = Model.Achievements.Currency;
        }
    }
}
