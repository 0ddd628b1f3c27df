using System.Linq;
using Reus.Model;
using Reus.Settings.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame {
internal class ParadiseIsland : Unlockable<EndGameUnlockCondition>
{
    /// <summary>
    ///     Creates a new instance of the ParadiseIsland class.
    /// </summary>
    public ParadiseIsland() : base("Paradise Island")
    {
        // Counts ocean patches in Reach rather than GetReach(0); one civilization needs
        // eight of them and 1000 prosperity.
        Condition = new EvaluationCondition(planet => planet.Civilizations.Any(c => c.Propsperity >= 1000 && c.Reach.Count(p => p.Type == PatchType.Ocean) >= 8));
        ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("White Shark"));
        Achievement = Achievements.Paradise_Island;
    }
}
}
