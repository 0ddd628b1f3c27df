using System.Linq;
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame {
internal class Royalty : Unlockable<EndGameUnlockCondition>
{
    /// <summary>
    ///     Creates a new instance of the Royalty class.
    /// </summary>
    public Royalty() : base("Royalty")
    {
        // Same shape as ModernPhysics, but the asset type that must be absent from GetReach(0) is
        // Flora.
        Condition = new EvaluationCondition(planet => planet.Civilizations.Any(c => c.Propsperity >= 1500f && !c.GetReach(0).Any(p => p.HasSpecialAsset && p.SpecialAsset.AssetType == NatureAssetType.Flora)));
        ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Ruby"));
        Achievement = Achievements.Royalty;
    }
}
}
