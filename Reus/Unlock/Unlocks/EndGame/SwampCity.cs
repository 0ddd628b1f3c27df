/*
 * End-game unlock "Swamp City", judged on the planet. It grants two Komodo Dragon tiers and is
 * linked to the Swamp_City achievement.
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
    class SwampCity: Unlockable<EndGameUnlockCondition>
    {
        public SwampCity()
            : base("Swamp City")
        {
            // Needs one Swamp civilization at Propsperity 500 or more. Such a civilization also
            // meets the 300 check of Swamp Town and the 100 check of Swamp Tribe.
            Condition = new EvaluationCondition((planet) => planet.Civilizations.Any((c) => c.Propsperity >= 500 && c.CivilizationType == Settings.Model.PatchType.Swamp));
            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Komodo Dragon"),
                new NatureAssetUnlockable("Great Komodo Dragon"));

            Achievement = Model.Achievements.Swamp_City;
        }
    }
}
