/*
 * End-game unlock "Vitality", judged by evaluating the planet. It grants the three Aloe Vera tiers
 * and is linked to the Vitality achievement.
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
    class Vitality: Unlockable<EndGameUnlockCondition>
    {
        public Vitality()
            : base("Vitality")
        {
            // Population, Technology and Wealth must each be at least 50 in the same civilization.
            // Values of 50, 50 and 49 fail, and strength spread across different civilizations
            // does not count.
            Condition = new EvaluationCondition(planet => 
                planet.Civilizations.Any((civ) => 
                    civ.Population >= 50 && civ.Technology >= 50 && civ.Wealth >= 50));

            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Aloe Vera"),
                new NatureAssetUnlockable("Great Aloe Vera"),
                new NatureAssetUnlockable("Superior Aloe Vera"));

            Achievement = Model.Achievements.Vitality;
        }
    }
}
