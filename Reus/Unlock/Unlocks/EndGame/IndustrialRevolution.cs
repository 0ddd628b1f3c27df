/*
 * Defines the "Industrial Revolution" end-game unlock, which grants Oil from the combined
 * Technology of the planet's civilizations.
 */
using System.Linq;
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame {
internal class IndustrialRevolution : Unlockable<EndGameUnlockCondition>
{
    /// <summary>
    ///     Creates a new instance of the IndustrialRevolution class.
    /// </summary>
    public IndustrialRevolution() : base("Industrial Revolution")
    {
        // Technology is summed across civilizations. Four civilizations at 500 each reach exactly
        // 2000 and pass, even though none of them would pass Nuclear Energy's per-civilization
        // 1000.
        Condition = new EvaluationCondition(planet => planet.Civilizations.Sum(c => c.Technology) >= 2000);
        ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Oil"));
        Achievement = Achievements.Industrial_Revolution;
    }
}
}
