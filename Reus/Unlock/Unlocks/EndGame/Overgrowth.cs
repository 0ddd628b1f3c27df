/*
 * Defines the "Overgrowth" end-game unlock, which grants Blue Whale from the total Population of
 * all civilizations.
 */
using System.Linq;
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame {
internal class Overgrowth : Unlockable<EndGameUnlockCondition>
{
    /// <summary>
    ///     Creates a new instance of the Overgrowth class.
    /// </summary>
    public Overgrowth() : base("Overgrowth")
    {
        // Population is summed, so three civilizations at 700 (2100 in total) pass. With no
        // civilizations the sum is zero and the condition fails.
        Condition = new EvaluationCondition(planet => planet.Civilizations.Sum(c => c.Population) >= 2000);
        ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Blue Whale"));
        Achievement = Achievements.Overgrowth;
    }
}
}
