/*
 * Declares the "Hunter Community" unlockable. At game end it passes if some civilization has
 * Propsperity of at least 250 and no Mines or Flora special asset in GetReach(0). It unlocks the
 * Coyote assets and its achievement.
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
    class HunterCommunity : Unlockable<EndGameUnlockCondition>
    {
        public HunterCommunity()
            : base("Hunter Community")
        {
            // Animals assets are allowed here. Farming Community and Mining Community use the same
            // pattern, each excluding a different pair of asset types. A civilization with an
            // empty GetReach(0) passes the asset test.
            Condition = new EvaluationCondition(
                planet => planet.Civilizations.Any(c => c.Propsperity >= 250f
                    && !c.GetReach(0).Any(p => p.HasSpecialAsset
                        && (p.SpecialAsset.AssetType == NatureAssetType.Mines
                            || p.SpecialAsset.AssetType == NatureAssetType.Flora))));

            ActualUnlockable = new UnlockablesCollection(
                new NatureAssetUnlockable("Coyote"),
                new NatureAssetUnlockable("Great Coyote"));

            Achievement = Achievements.Hunter_Community;
        }
    }
}
