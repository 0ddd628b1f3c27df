/*
 * In-range bonus rule for animal sources: each patch gets an AssetInRangeBonusHandle over Range,
 * which defaults to the animal source's own range when content leaves it out.
 */
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.AssetRules
{
    internal class AnimalAssetInRangeBonusProvider : AssetInRangeBonusProvider, IAnimalAssetRuleProvider
    {
        public AnimalAssetInRangeBonusProvider()
        {
            Range = new AnimalRangeAssetRangeProvider();
        }

        [ContentSerializer(Optional = true)]
        public IAnimalAssetRangeProvider Range { get; private set; }

        public override IAssetRuleHandle CreateHandle(Patch patch)
        {
            return new AssetInRangeBonusHandle(this, patch, Range);
        }
    }
}
