/*
 * Mine variant of ForeachBonusRuleProvider that hands its content-loaded Range to each
 * ForeachBonusRuleHandle it creates for a patch.
 */
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.AssetRules
{
    public class MineForeachBonusRuleProvider : ForeachBonusRuleProvider, IMineAssetRuleProvider
    {
        [ContentSerializer]
        public IMineAssetRangeProvider Range { get; private set; }

        public override IAssetRuleHandle CreateHandle(Patch patch)
        {
            return new ForeachBonusRuleHandle(this, patch, this.Range);
        }
    }
}
