/*
 * Defines the "Grand Era" end-game unlock, which grants Sunflower from planet-wide Prosperity.
 */
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame {
internal class GrandEra : Unlockable<EndGameUnlockCondition>
{
    /// <summary>
    ///     Creates a new instance of the GrandEra class.
    /// </summary>
    public GrandEra() : base("Grand Era")
    {
        // This is the highest of the planet Prosperity thresholds here, and a planet at 5000 also
        // clears Great Era's 3500.
        Condition = new EvaluationCondition(planet => planet.Prosperity >= 5000);
        ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Sunflower"));
        Achievement = Achievements.Grand_Era;
    }
}
}
