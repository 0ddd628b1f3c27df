/*
 * End-game unlock "Vibrant Era", judged on the planet as a whole. It grants two Cherry Tree tiers
 * and is linked to the Vibrant_Era achievement.
 */
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame
{
    class VibrantEra: Unlockable<EndGameUnlockCondition>
    {
        public VibrantEra()
            : base("Vibrant Era")
        {
            // Reads the planet-wide Prosperity with a threshold of 1000, four times the 250 used
            // by Genesis Era.
            Condition = new EvaluationCondition((planet) => planet.Prosperity >= 1000.0f);
            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Cherry Tree"),
                new NatureAssetUnlockable("Great Cherry Tree"));

            Achievement = Model.Achievements.Vibrant_Era;
        }
    }
}
