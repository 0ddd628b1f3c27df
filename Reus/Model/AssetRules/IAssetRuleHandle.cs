/*
 * A live handle for one rule, exposing its bonuses and ended with Destroy.
 */
namespace Reus.Model.AssetRules
{
    public interface IAssetRuleHandle
    {
        IAssetRuleProvider Rule { get; }
        IProvidedBonusSet ProvidedBonuses { get; }

        void Destroy();
    }
}
