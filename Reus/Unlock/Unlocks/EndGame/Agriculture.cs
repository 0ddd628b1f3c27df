/*
 * End-game unlock granting the Pear Tree, Great Pear Tree and Superior Pear Tree assets, tied to
 * the Agriculture achievement.
 */
using System.Linq;
using Reus.Controller;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Settings.Model;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;
using Reus.Unlock.Unlockables;

namespace Reus.Unlock.Unlocks.EndGame
{
  /// <summary>
  /// Needs one civilization with prosperity of at least 150 and no plant special asset in its reach.
  /// </summary>
  internal class Agriculture : Unlockable<EndGameUnlockCondition>
  {
    public Agriculture() : base("Agriculture")
    {
      Condition =
        new EvaluationCondition(planet =>
                                planet.Civilizations.Any(c => c.Propsperity >= 150 &&
                                                              !c.GetReach(0).Any(
                                                                p =>
                                                                p.HasSpecialAsset &&
                                                                p.SpecialAsset.AssetType == NatureAssetType.Flora)));

      ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Pear Tree"), new NatureAssetUnlockable("Great Pear Tree"), new NatureAssetUnlockable("Superior Pear Tree"));

      Achievement = Achievements.Agriculture;

    }
  }
}
