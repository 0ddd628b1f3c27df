/*
 * End-game unlock "Physics", judged by evaluating the planet. It grants the three Iron tiers and
 * is linked to the Physics achievement.
 */
using System.Linq;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.InGame;
using Reus.Unlock;
using Reus.Model;
using Reus.Unlock.Unlockables;
using Reus.Unlock.UnlockConditions.EndGame;

namespace Reus.Unlock.Unlocks.EndGame
{
    class Physics: Unlockable<EndGameUnlockCondition>
    {
        public Physics()
            : base("Physics")
        {
            // Needs one civilization with Propsperity of 150 or more whose GetReach(0) holds no
            // patch with a Mines special asset. HasSpecialAsset is tested first, so SpecialAsset
            // is read only when it exists. A civilization at 200 with one mine in reach does not
            // count.
            Condition = new EvaluationCondition((planet) =>
                planet.Civilizations.Any((civ) =>
                    civ.Propsperity >= 150.0f &&
                    !civ.GetReach(0).Any((p) =>
                        p.HasSpecialAsset &&
                        p.SpecialAsset.AssetType == Model.NatureAssetType.Mines )));

            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Iron"),
                new NatureAssetUnlockable("Great Iron"),
                new NatureAssetUnlockable("Superior Iron"));

            Achievement = Model.Achievements.Physics;
        }
    }
}
