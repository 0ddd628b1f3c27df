/*
 * Content-configured settings for per-item bonus rules: a target, a mode and an expression, with
 * each subclass deciding how to build a handle for a patch. The animal variant builds a
 * ForeachBonusRuleHandle over its Range, which defaults to the animal source's own range when
 * content leaves it out.
 */
using Microsoft.Xna.Framework.Content;
using Reus.Model.AssetRules.Foreach;

namespace Reus.Model.AssetRules
{
    public abstract class ForeachBonusRuleProvider : BonusRuleProvider, IAssetRuleProvider
    {
        [ContentSerializer]
        public ForeachTarget Target { get; private set; }

        [ContentSerializer]
        public ForeachMode Mode { get; private set; }

        [ContentSerializer]
        public IForeachExpression Expression { get; private set; }

        public abstract IAssetRuleHandle CreateHandle(Patch patch);
    }

    public class AnimalForeachBonusRuleProvider : ForeachBonusRuleProvider, IAnimalAssetRuleProvider
    {
        [ContentSerializer(Optional=true)]
        public IAnimalAssetRangeProvider Range { get; private set; }

        public AnimalForeachBonusRuleProvider()
        {
            Range = new AnimalRangeAssetRangeProvider();
        }

        public override IAssetRuleHandle CreateHandle(Patch patch)
        {
            return new ForeachBonusRuleHandle(this, patch, Range);
        }
    }
}
