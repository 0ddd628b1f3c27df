/*
 * End-game unlock met when the planet's own Prosperity value reaches 1200, rather than a
 * per-civilization value. It grants Aluminium and Great Aluminium and the Booming Era achievement.
 */
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
  internal class BoomingEra : Unlockable<EndGameUnlockCondition>
  {
    public BoomingEra()
      : base("Booming Era")
    {
      Condition = new EvaluationCondition(planet => planet.Prosperity >= 1200);

      ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Aluminium"), new NatureAssetUnlockable("Great Aluminium"));

      Achievement = Achievements.Booming_Era;

    }
  }
}
