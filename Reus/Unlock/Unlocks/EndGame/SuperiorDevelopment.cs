/*
 * Defines the "Superior Development" end-game unlock, which grants Panda from the planet's
 * challenge results.
 */
using System.Linq;
using Reus.Model;
using Reus.Model.Civilizations.Challenges;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame {
internal class SuperiorDevelopment : Unlockable<EndGameUnlockCondition>
{
    /// <summary>
    ///     Creates a new instance of the SuperiorDevelopment class.
    /// </summary>
    public SuperiorDevelopment() : base("Superior Development")
    {
        // It needs one challenge at level 4 or above in the Success state. First World applies the
        // same filter but requires two, so a planet that meets First World also meets this.
        Condition = new EvaluationCondition(planet => planet.Challenges.Any(c => c.Description.Level >= 4 && c.State == CivChallengeState.Success));
        ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Panda"));
        Achievement = Achievements.Superior_Development;
    }
}
}
