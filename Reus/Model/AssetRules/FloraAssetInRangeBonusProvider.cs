/*
 * Flora-asset variant of the in-range bonus rule: each patch gets an AssetInRangeBonusHandle built
 * on this provider's required flora range provider.
 */
using System;

namespace Reus.Model.AssetRules
{
    public class FloraAssetInRangeBonusProvider : AssetInRangeBonusProvider, IFloraAssetRuleProvider
    {
        public FloraAssetInRangeBonusProvider()
        {
        }

        [Microsoft.Xna.Framework.Content.ContentSerializer]
        public IFloraAssetRangeProvider Range { get; private set; }

        public override IAssetRuleHandle CreateHandle(Patch patch)
        {
            return new AssetInRangeBonusHandle(this, patch, this.Range);
        }
    }
}
