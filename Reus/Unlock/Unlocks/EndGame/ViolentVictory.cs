/*
 * Defines the "Violent Victory" end-game unlock, which grants Crocodile from the number of war
 * marks across all civilizations.
 */
using System.Linq;
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame {
internal class ViolentVictory : Unlockable<EndGameUnlockCondition>
{
    /// <summary>
    ///     Creates a new instance of the ViolentVictory class.
    /// </summary>
    public ViolentVictory() : base("Violent Victory")
    {
        // It counts marks rather than civilizations. Three civilizations with four WarMarks each
        // total 12 and pass, as does one civilization with 12.
        Condition = new EvaluationCondition(planet => planet.Civilizations.Sum(c => c.WarMarks.Count()) >= 12);
        ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Crocodile"));
        Achievement = Achievements.Violent_Victory;
    }
}
}
