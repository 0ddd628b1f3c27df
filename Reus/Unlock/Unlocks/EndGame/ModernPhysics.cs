using System.Linq;
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame {
internal class ModernPhysics : Unlockable<EndGameUnlockCondition>
{
    /// <summary>
    ///     Creates a new instance of the ModernPhysics class.
    /// </summary>
    public ModernPhysics() : base("Modern Physics")
    {
        // Any one civilization must reach 1500 prosperity without an animal special asset among
        // the patches returned by GetReach(0).
        Condition = new EvaluationCondition(planet => planet.Civilizations.Any(c => c.Propsperity >= 1500f && !c.GetReach(0).Any(p => p.HasSpecialAsset && p.SpecialAsset.AssetType == NatureAssetType.Animals)));
        ActualUnlockable = new UnlockablesCollection(new NatureAssetUnlockable("Rubber Tree"));
        Achievement = Achievements.Modern_Physics;
    }
}
}
