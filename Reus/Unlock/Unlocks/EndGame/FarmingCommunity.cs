/*
 * Declares the "Farming Community" unlockable. At game end it passes if some civilization has
 * Propsperity of at least 250 and no special asset of Mines or Animals type in GetReach(0). It
 * unlocks the two Desert Lime assets and its achievement.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Reus.Model;
using Reus.Actions;
using Reus.Settings.Model;
using Reus.Unlock.Unlocks;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.UnlockConditions.EndGame;
using Reus.Unlock.Unlockables;


namespace Reus.Unlock.Unlocks.EndGame
{
    class FarmingCommunity : Unlockable<EndGameUnlockCondition>
    {
        public FarmingCommunity()
            : base("Farming Community")
        {
            // A civilization whose GetReach(0) is empty passes the asset test, because Any over
            // nothing is false. Flora assets are allowed here. With no civilizations at all, the
            // whole condition is false.
            Condition = new EvaluationCondition(
                planet => planet.Civilizations.Any(c =>
                    c.Propsperity >= 250f
                    && !c.GetReach(0).Any(p => p.HasSpecialAsset
                        && (p.SpecialAsset.AssetType == NatureAssetType.Mines
                            || p.SpecialAsset.AssetType == NatureAssetType.Animals))));

            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Desert Lime"),
                new NatureAssetUnlockable("Great Desert Lime"));

            Achievement = Achievements.Farming_Community;
        }
    }
}
