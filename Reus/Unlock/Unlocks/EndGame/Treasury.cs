/*
 * Defines the "Treasury" end-game unlock, which grants Diamond when a single civilization holds
 * enough Wealth.
 */
using System.Linq;
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame {
internal class Treasury : Unlockable<EndGameUnlockCondition>
{
    /// <summary>
    ///     Creates a new instance of the Treasury class.
    /// </summary>
    public Treasury() : base("Treasury")
    {
        // Wealth is checked per civilization at 1000, unlike Modern Banking's planet-wide 2000. A
        // lone civilization at 1000 passes here but not there.
        Condition = new EvaluationCondition(planet => planet.Civilizations.Any(c => c.Wealth >= 1000));
        ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Diamond"));
        Achievement = Achievements.Treasury;
    }
}
}
