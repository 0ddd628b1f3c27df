/*
 * End-game unlock "Warrior", judged by evaluating the planet, with the Wolf nature asset as its
 * single unlockable.
 */
using System.Linq;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame
{
    class Warrior: Unlockable<EndGameUnlockCondition>
    {
        public Warrior()
            : base("Warrior")
        {
            // Any civilization with TotalDanger of 30 or more qualifies, whatever its Propsperity;
            // 29 fails and 30 passes.
            Condition = new EvaluationCondition((planet) => planet.Civilizations.Any((civ) => civ.TotalDanger >= 30));
            ActualUnlockable = new NatureAssetUnlockable("Wolf");
        }
    }
}
