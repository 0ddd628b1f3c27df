/*
 * A described set of rules that builds one handle set per patch.
 */
namespace Reus.Model.AssetRules
{
    public interface IRuleSet
    {
        string Description { get; }
        IAssetRuleProvider[] Rules { get; }
        RuleHandleSet CreateHandle(Patch item);
    }
}
