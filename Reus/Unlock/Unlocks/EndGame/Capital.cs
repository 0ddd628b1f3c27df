/*
 * End-game unlock met when a single civilization has prosperity of 650 or more. Civilizations are
 * not summed, so 400 and 300 do not qualify. It grants Lychee and Great Lychee.
 */
using System.Linq;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
  internal class Capital : Unlockable<EndGameUnlockCondition>
  {
    public Capital()
      : base("Capital")
    {
      Condition = new EvaluationCondition(planet => planet.Civilizations.Any(c => c.Propsperity >= 650));

      ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Lychee"), new NatureAssetUnlockable("Great Lychee"));

      Achievement = Achievements.Capital;
    }
  }
}
