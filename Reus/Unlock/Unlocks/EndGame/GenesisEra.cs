/*
 * End-game unlock "Genesis Era", judged on the planet as a whole. It grants the three Dragonfruit
 * tiers and is linked to the Genesis_Era achievement.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame
{
    class GenesisEra: Unlockable<EndGameUnlockCondition>
    {
        public GenesisEra()
            : base("Genesis Era")
        {
            // Reads the planet-wide Prosperity rather than any single civilization's value: 249.9
            // fails and 250 passes.
            Condition = new EvaluationCondition((planet) => planet.Prosperity >= 250.0f);
            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Dragonfruit"),
                new NatureAssetUnlockable("Great Dragonfruit"),
                new NatureAssetUnlockable("Superior Dragonfruit"));

            Achievement = Model.Achievements.Genesis_Era;
        }
    }
}
