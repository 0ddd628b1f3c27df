/*
 * End-game unlock met when the planet's civilizations together reach 1000 population, for example
 * 400 + 350 + 250. It grants Tuna and Great Tuna and maps to the Abundant World achievement.
 */
using System.Linq;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
  internal class AbundantWorld : Unlockable<EndGameUnlockCondition>
  {
    public AbundantWorld()
      : base("Abundant World")
    {
      Condition = new EvaluationCondition(planet => planet.Civilizations.Sum(c => c.Population) >= 1000);
      ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Tuna"), new NatureAssetUnlockable("Great Tuna"));

      Achievement = Achievements.Abundant_World;
    }
  }
}
