/*
 * Defines the "Prince of Orange" end-game unlock, which grants Orange Tree when one civilization's
 * Population is large enough.
 */
using System.Linq;
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame {
internal class PrinceofOrange : Unlockable<EndGameUnlockCondition>
{
    /// <summary>
    ///     Creates a new instance of the PrinceofOrange class.
    /// </summary>
    public PrinceofOrange() : base("Prince of Orange")
    {
        // Population is checked per civilization, unlike Overgrowth's planet total of 2000. One
        // civilization at 1000 passes, but several at 999 do not.
        Condition = new EvaluationCondition(planet => planet.Civilizations.Any(c => c.Population >= 1000));
        ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Orange Tree"));
        Achievement = Achievements.Prince_of_Orange;
    }
}
}
