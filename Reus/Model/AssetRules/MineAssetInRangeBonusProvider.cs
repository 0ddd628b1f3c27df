/*
 * Mine variant of AssetInRangeBonusProvider that hands its content-loaded Range to each
 * AssetInRangeBonusHandle it creates for a patch.
 */
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.AssetRules
{
    public class MineAssetInRangeBonusProvider : AssetInRangeBonusProvider, IMineAssetRuleProvider
    {
        [ContentSerializer]
        public IMineAssetRangeProvider Range { get; private set; }

        public override IAssetRuleHandle CreateHandle(Patch patch)
        {
            return new AssetInRangeBonusHandle(this, patch, this.Range);
        }
    }
}
