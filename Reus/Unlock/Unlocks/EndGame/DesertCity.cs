/*
 * Defines the "Desert City" end-game unlock: a planet predicate on desert civilizations'
 * Propsperity, the Platinum and Great Platinum assets it grants, and its achievement.
 */
using System.Linq;
using Reus.Model;
using Reus.Settings.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame
{
    internal class DesertCity : Unlockable<EndGameUnlockCondition>
    {
        /// <summary>
        ///     Creates a new instance of the DesertCity class.
        /// </summary>
        public DesertCity() : base("Desert City")
        {
            // The boundary is inclusive. A desert civilization at exactly 500 passes, while other
            // civilization types never count, however high they score.
            Condition = new EvaluationCondition(planet => planet.Civilizations.Any(c => c.Propsperity >= 500 && c.CivilizationType == PatchType.Desert));
            ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Platinum"), new NatureAssetUnlockable("Great Platinum"));
            Achievement = Achievements.Desert_City;
        }
    }
}
