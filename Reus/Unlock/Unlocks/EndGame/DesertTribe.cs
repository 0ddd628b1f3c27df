/*
 * End-game unlock "Desert Tribe", judged by evaluating the planet. It grants the three Onyx tiers
 * and is linked to the Desert_Tribe achievement.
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
    class DesertTribe: Unlockable<EndGameUnlockCondition>
    {
        public DesertTribe()
            : base("Desert Tribe")
        {
            // A single Desert civilization with Propsperity of at least 100 is enough: 99.5 fails
            // and 100 passes. An empty Civilizations list yields false.
            Condition = new EvaluationCondition((planet) => planet.Civilizations.Any((c) => c.Propsperity >= 100f && c.CivilizationType == Settings.Model.PatchType.Desert));
            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Onyx"),
                new NatureAssetUnlockable("Great Onyx"),
                new NatureAssetUnlockable("Superior Onyx"));

            Achievement = Model.Achievements.Desert_Tribe;
        }
    }
}
