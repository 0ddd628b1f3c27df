/*
 * End-game unlock met when the summed technology of all civilizations is at least 1000, for
 * example 600 + 400, or one civilization alone at 1000. It grants Zinc and Great Zinc.
 */
using System.Linq;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
  internal class AdvancedWorld : Unlockable<EndGameUnlockCondition>
  {
    public AdvancedWorld()
      : base("Advanced World")
    {
      Condition = new EvaluationCondition(planet => planet.Civilizations.Sum(c => c.Technology) >= 1000);
      ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Zinc"), new NatureAssetUnlockable("Great Zinc"));
      
      Achievement = Achievements.Advanced_World;
    }
  }
}
