using System.Linq;
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame {
internal class ModernAgriculture : Unlockable<EndGameUnlockCondition>
{
    /// <summary>
    ///     Creates a new instance of the ModernAgriculture class.
    /// </summary>
    public ModernAgriculture() : base("Modern Agriculture")
    {
        // One civilization with at least 1500 prosperity and no mineral special asset in
        // GetReach(0) is enough to unlock.
        Condition = new EvaluationCondition(planet => planet.Civilizations.Any(c => c.Propsperity >= 1500f && !c.GetReach(0).Any(p => p.HasSpecialAsset && p.SpecialAsset.AssetType == NatureAssetType.Mines)));
        ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Bear"));
        Achievement = Achievements.Modern_Agriculture;
    }
}
}
