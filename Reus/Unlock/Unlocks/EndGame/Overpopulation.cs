/*
 * Defines the "Overpopulation" end-game unlock, which grants Opium Poppy. Its test reads
 * Propsperity, not Population.
 */
using System.Linq;
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame {
internal class Overpopulation : Unlockable<EndGameUnlockCondition>
{
    /// <summary>
    ///     Creates a new instance of the Overpopulation class.
    /// </summary>
    public Overpopulation() : base("Overpopulation")
    {
        // It passes when any single civilization reaches 1000 Propsperity, the same bar Noble uses
        // but without Noble's ApathyRR requirement.
        Condition = new EvaluationCondition(planet => planet.Civilizations.Any(c => c.Propsperity >= 1000));
        ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Opium Poppy"));
        Achievement = Achievements.Overpopulation;
    }
}
}
