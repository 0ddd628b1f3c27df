/*
 * End-game unlock "Swamp Town", judged on the planet. It grants two Buffalo tiers and is linked to
 * the Swamp_Town achievement.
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
    class SwampTown: Unlockable<EndGameUnlockCondition>
    {
        public SwampTown()
            : base("Swamp Town")
        {
            // Needs one Swamp civilization at Propsperity 300 or more: 299 fails, and a Forest
            // civilization at 500 does not count.
            Condition = new EvaluationCondition((planet) => planet.Civilizations.Any((c) => c.Propsperity >= 300 && c.CivilizationType == Settings.Model.PatchType.Swamp));
            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Buffalo"),
                new NatureAssetUnlockable("Great Buffalo"));

            Achievement = Model.Achievements.Swamp_Town;
        }
    }
}
