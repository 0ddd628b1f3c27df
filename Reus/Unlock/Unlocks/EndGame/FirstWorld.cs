/*
 * Defines the "First World" end-game unlock, which grants Ginkgo based on the planet's challenges
 * rather than its civilizations.
 */
using System.Linq;
using Reus.Model;
using Reus.Model.Civilizations.Challenges;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame {
internal class FirstWorld : Unlockable<EndGameUnlockCondition>
{
    /// <summary>
    ///     Initializes a new instance of the FirstWorld class.
    /// </summary>
    public FirstWorld() : base("First World")
    {
        // A challenge counts only when its level is 4 or higher and its state is Success. Two are
        // needed, so one success plus a failed level-4 challenge is not enough.
        Condition = new EvaluationCondition(planet => planet.Challenges.Count(c => c.Description.Level >= 4 && c.State == CivChallengeState.Success) >= 2);
        ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Ginkgo"));
        Achievement = Achievements.First_World;
    }
}
}
