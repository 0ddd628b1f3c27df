/*
 * End-game unlock "Forest Tribe", judged by evaluating the planet. It grants the three Deer tiers
 * and is linked to the Forest_Tribe achievement.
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
    class ForestTribe: Unlockable<EndGameUnlockCondition>
    {
        public ForestTribe()
            : base("Forest Tribe")
        {
            // A single Forest civilization with Propsperity of at least 100 is enough: 99.5 fails
            // and 100 passes. A Desert civilization at 300 does not count, and an empty list
            // yields false.
            Condition = new EvaluationCondition((planet) => planet.Civilizations.Any((c) => c.Propsperity >= 100f && c.CivilizationType == Settings.Model.PatchType.Forest));

            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Deer"),
                new NatureAssetUnlockable("Great Deer"),
                new NatureAssetUnlockable("Superior Deer"));

            Achievement = Model.Achievements.Forest_Tribe;
        }
    }
}
