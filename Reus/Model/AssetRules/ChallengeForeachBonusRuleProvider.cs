/*
 * Challenge variant of the foreach bonus rule: each patch gets a ForeachBonusRuleHandle built on
 * this provider's challenge range, which, unlike the in-range provider's, may be left out of
 * content.
 */
using Reus.Model.AssetRules.Foreach;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Challenges;

namespace Reus.Model.AssetRules
{
    public class ChallengeForeachBonusRuleProvider : ForeachBonusRuleProvider, IChallengeRuleProvider
    {
        public ChallengeForeachBonusRuleProvider()
        {
        }

        [Microsoft.Xna.Framework.Content.ContentSerializer(Optional = true)]
        public IChallengeRangeProvider Range { get; private set; }

        public override IAssetRuleHandle CreateHandle(Patch patch)
        {
            return new ForeachBonusRuleHandle(this, patch, this.Range);
        }
    }
}
