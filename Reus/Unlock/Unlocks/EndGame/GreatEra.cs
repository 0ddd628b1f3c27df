/*
 * Defines the "Great Era" end-game unlock, which grants Moose when planet-wide Prosperity is high
 * enough.
 */
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame {
internal class GreatEra : Unlockable<EndGameUnlockCondition>
{
    /// <summary>
    ///     Creates a new instance of the GreatEra class.
    /// </summary>
    public GreatEra() : base("Great Era")
    {
        // The threshold sits between Fantastic Era's 1600 and Grand Era's 5000, so a planet at
        // 4000 passes this one but not Grand Era.
        Condition = new EvaluationCondition(planet => planet.Prosperity >= 3500);
        ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Moose"));
        Achievement = Achievements.Great_Era;
    }
}
}
