/*
 * Defines the "Developing Era" end-game unlock, which tests planet-wide Prosperity rather than any
 * single civilization and grants Marlin and Great Marlin.
 */
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame
{
    internal class DevelopingEra: Unlockable<EndGameUnlockCondition>
    {
        /// <summary>
        ///     Creates a new instance of the DevelopingEra class.
        /// </summary>
        public DevelopingEra() : base("Developing Era")
        {
            // The threshold is inclusive: planet Prosperity of 800 passes and 799 fails. Fantastic
            // Era reads the same property at 1600.
            Condition = new EvaluationCondition(planet => planet.Prosperity >= 800);
            ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Marlin"), new NatureAssetUnlockable("Great Marlin"));
            Achievement = Achievements.Developing_Era;
        }
    }
}
