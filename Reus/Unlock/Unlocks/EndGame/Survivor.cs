/*
 * End-game unlock "Survivor", judged on the planet. It grants two Gila Monster tiers and is linked
 * to the Survivor achievement.
 */
using System.Linq;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame
{
    class Survivor: Unlockable<EndGameUnlockCondition>
    {
        public Survivor()
            : base("Survivor")
        {
            // Both limits must hold in the same civilization. One civilization at Propsperity 600
            // with danger 10, plus another at 100 with danger 40, fails.
            Condition = new EvaluationCondition((planet) => planet.Civilizations.Any((civ) => 
                civ.Propsperity >= 500 &&
                civ.TotalDanger >= 30));

            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Gila Monster"),
                new NatureAssetUnlockable("Great Gila Monster"));

            Achievement = Model.Achievements.Survivor;
        }
    }
}
