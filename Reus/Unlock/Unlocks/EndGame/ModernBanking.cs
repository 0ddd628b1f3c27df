/*
 * Defines the "Modern Banking" end-game unlock, which grants Bobcat from the planet's total Wealth
 * across civilizations.
 */
using System.Linq;
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame {
internal class ModernBanking : Unlockable<EndGameUnlockCondition>
{
    /// <summary>
    ///     Creates a new instance of the ModernBanking class.
    /// </summary>
    public ModernBanking() : base("Modern Banking")
    {
        // Wealth is totalled, not checked per civilization. Civilizations at 1200 and 800 sum to
        // 2000 and pass, whereas Treasury needs one civilization at 1000.
        Condition = new EvaluationCondition(planet => planet.Civilizations.Sum(c => c.Wealth) >= 2000);
        ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Bobcat"));
        Achievement = Achievements.Modern_Banking;
    }
}
}
