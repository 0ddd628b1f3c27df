/*
 * Base for in-range bonus rules; BoostReceiver chooses which object gets the bonus and stays
 * Source when content leaves it out.
 */
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.AssetRules
{
    public abstract class AssetInRangeBonusProvider : CountingBonusRuleProvider<NatureAsset>, IAssetRuleProvider
    {
        [ContentSerializer(Optional = true)]
        public AssetInRangeBoostReceiver BoostReceiver { get; protected set; }

        protected AssetInRangeBonusProvider()
        {
            BoostReceiver = AssetInRangeBoostReceiver.Source;
        }
    }
}
