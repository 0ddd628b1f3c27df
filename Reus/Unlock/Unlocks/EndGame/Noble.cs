/*
 * Defines the "Noble" end-game unlock, which grants Bighorn when one civilization combines high
 * Propsperity with a high ApathyRR value.
 */
using System.Linq;
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame {
internal class Noble : Unlockable<EndGameUnlockCondition>
{
    /// <summary>
    ///     Creates a new instance of the Noble class.
    /// </summary>
    public Noble() : base("Noble")
    {
        // Both thresholds must hold on the same civilization. One civilization at 1000 Propsperity
        // and another at 200 ApathyRR do not pass.
        Condition = new EvaluationCondition(planet => planet.Civilizations.Any(c => c.Propsperity >= 1000 && c.ApathyRR >= 200));
        ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Bighorn"));
        Achievement = Achievements.Noble;
    }
}
}
