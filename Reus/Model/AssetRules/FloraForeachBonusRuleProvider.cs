/*
 * Flora-asset variant of the foreach bonus rule: each patch gets a ForeachBonusRuleHandle built on
 * this provider's required flora range provider.
 */
using System;
using Reus.Model.AssetRules.Foreach;

namespace Reus.Model.AssetRules
{
    public class FloraForeachBonusRuleProvider : ForeachBonusRuleProvider, IFloraAssetRuleProvider
    {
        public FloraForeachBonusRuleProvider()
        {
        }

        [Microsoft.Xna.Framework.Content.ContentSerializer]
        public IFloraAssetRangeProvider Range { get; private set; }

        public override IAssetRuleHandle CreateHandle(Patch patch)
        {
            return new ForeachBonusRuleHandle(this, patch, this.Range);
        }
    }
}
