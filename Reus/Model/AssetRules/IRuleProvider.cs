/*
 * Creates a rule handle for a target; T is contravariant through in.
 */
namespace Reus.Model.AssetRules
{
    public interface IRuleProvider<in T>
    {
        IAssetRuleHandle CreateHandle(T ruleTarget);
    }
}
