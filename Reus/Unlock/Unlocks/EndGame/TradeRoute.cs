/*
 * In-game unlock "Trade Route", whose condition is a ProjectCompletedCondition for "Market". It is
 * linked to the Trade_Route achievement and sets no unlockable.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class TradeRoute: Unlockable<InGameUnlockCondition>
    {
        public TradeRoute()
            : base("Trade Route")
        {
            Condition = new ProjectCompletedCondition("Market");
            Achievement = Model.Achievements.Trade_Route;
        }
    }
}
