/*
 * Defines the "Superior Vitality" end-game unlock, which grants Cardon Cactus to a civilization
 * that is balanced across three stats.
 */
using System.Linq;
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame {
internal class SuperiorVitality : Unlockable<EndGameUnlockCondition>
{
    /// <summary>
    ///     Creates a new instance of the SuperiorVitality class.
    /// </summary>
    public SuperiorVitality() : base("Superior Vitality")
    {
        // All three thresholds of 300 must hold on one civilization. 1000 Population with 299
        // Wealth fails, and stats from different civilizations are not combined.
        Condition = new EvaluationCondition(planet => planet.Civilizations.Any(civ => civ.Population >= 300 && civ.Technology >= 300 && civ.Wealth >= 300));
        ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Cardon Cactus"));
        Achievement = Achievements.Superior_Vitality;
    }
}
}
