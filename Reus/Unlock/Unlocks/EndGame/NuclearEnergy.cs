/*
 * Defines the "Nuclear Energy" end-game unlock, which grants Uranium when a single civilization's
 * Technology is high enough.
 */
using System.Linq;
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame {
internal class NuclearEnergy : Unlockable<EndGameUnlockCondition>
{
    /// <summary>
    ///     Creates a new instance of the NuclearEnergy class.
    /// </summary>
    public NuclearEnergy() : base("Nuclear Energy")
    {
        // Technology is checked per civilization, unlike Industrial Revolution's sum. Two
        // civilizations at 900 each fail here even though they total 1800.
        Condition = new EvaluationCondition(planet => planet.Civilizations.Any(c => c.Technology >= 1000));
        ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Uranium"));
        Achievement = Achievements.Nuclear_Energy;
    }
}
}
