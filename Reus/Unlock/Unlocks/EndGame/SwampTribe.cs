/*
 * End-game unlock "Swamp Tribe", judged by evaluating the planet. It grants the three White Willow
 * tiers and is linked to the Swamp_Tribe achievement.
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
    class SwampTribe: Unlockable<EndGameUnlockCondition>
    {
        public SwampTribe()
            : base("Swamp Tribe")
        {
            // A Swamp civilization needs Propsperity of only 100 here, below the 300 of Swamp Town
            // and the 500 of Swamp City. An empty list yields false.
            Condition = new EvaluationCondition((planet) => planet.Civilizations.Any((c) => c.Propsperity >= 100 && c.CivilizationType == Settings.Model.PatchType.Swamp));
            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("White Willow"),
                new NatureAssetUnlockable("Great White Willow"),
                new NatureAssetUnlockable("Superior White Willow"));

            Achievement = Model.Achievements.Swamp_Tribe;
        }
    }
}
