/*
 * Defines the "Divided Planet" end-game unlock, which grants Hemp and Great Hemp when enough
 * civilizations each reach a modest Propsperity.
 */
using System.Linq;
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame
{
    internal class DividedPlanet : Unlockable<EndGameUnlockCondition>
    {
        /// <summary>
        ///     Creates a new instance of the DividedPlanet class.
        /// </summary>
        public DividedPlanet() : base("Divided Planet")
        {
            // Civilizations are counted one by one at 150 or more, not summed. Six at 150 pass,
            // while five at 1000 plus one at 149 fail.
            Condition = new EvaluationCondition(planet => planet.Civilizations.Count(c => c.Propsperity >= 150) >= 6);
            ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Hemp"), new NatureAssetUnlockable("Great Hemp"));
            Achievement = Achievements.Divided_Planet;
        }
    }
}
