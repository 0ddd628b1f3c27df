/*
 * In-game unlock "Metal Casting", whose condition is a ProjectCompletedCondition for "Toolshop".
 * It is linked to the Metal_Casting achievement and sets no unlockable.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
    class MetalCasting : Unlockable<InGameUnlockCondition>
    {
        public MetalCasting() : base("Metal Casting")
        {
            Condition = new ProjectCompletedCondition("Toolshop");
            Achievement =
                Model.Achievements.Metal_Casting;
        }
    }
}
