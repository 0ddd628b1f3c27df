/*
 * Challenge rule provider for in-range bonuses: for each patch it creates an
 * AssetInRangeBonusHandle, passing it the serialized challenge range provider, which content must
 * supply.
 */
using Reus.Model.Civilizations.Challenges;

namespace Reus.Model.AssetRules
{
    public class ChallengeAssetInRangeBonusProvider : AssetInRangeBonusProvider, IChallengeRuleProvider
    {
        public ChallengeAssetInRangeBonusProvider()
        {
        }

        [Microsoft.Xna.Framework.Content.ContentSerializer]
        public IChallengeRangeProvider Range { get; private set; }

        public override IAssetRuleHandle CreateHandle(Patch patch)
        {
            return new AssetInRangeBonusHandle(this, patch, this.Range);
        }
    }
}
