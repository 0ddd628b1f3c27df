/*
 * Defines the "Fantastic Era" end-game unlock, which grants Chili Pepper and Great Chili Pepper
 * from planet-wide Prosperity and attaches the achievement.
 */
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame
{
    internal class FantasticEra : Unlockable<EndGameUnlockCondition>
    {
        /// <summary>
        ///     Creates a new instance of the FantasticEra class.
        /// </summary>
        public FantasticEra() : base("Fantastic Era")
        {
            // This is the same planet Prosperity test as Developing Era at double its 800
            // threshold, so reaching 1600 satisfies both.
            Condition = new EvaluationCondition(planet => planet.Prosperity >= 1600);
            ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Chili Pepper"), new NatureAssetUnlockable("Great Chili Pepper"));
            Achievement = Achievements.Fantastic_Era;
        }
    }
}
