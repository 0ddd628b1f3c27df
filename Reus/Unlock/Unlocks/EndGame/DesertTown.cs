/*
 * Defines the "Desert Town" end-game unlock, which grants Gold and Great Gold when a desert
 * civilization reaches enough Propsperity, and links it to an achievement.
 */
using System.Linq;
using Reus.Model;
using Reus.Settings.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame
{
    internal class DesertTown : Unlockable<EndGameUnlockCondition>
    {
        /// <summary>
        ///     Initializes a new instance of the DesertTown class.
        /// </summary>
        public DesertTown() : base("Desert Town")
        {
            // The threshold of 300 is below Desert City's 500, so a desert civilization at 500
            // satisfies both conditions.
            Condition = new EvaluationCondition(planet => planet.Civilizations.Any(c => c.Propsperity >= 300 && c.CivilizationType == PatchType.Desert));
            ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Gold"), new NatureAssetUnlockable("Great Gold"));
            Achievement = Achievements.Desert_Town;
        }
    }
}
