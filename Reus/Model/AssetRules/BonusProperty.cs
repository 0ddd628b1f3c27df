/*
 * Properties a rule bonus can raise, from nature stats to civilization stats, including the RR
 * values and Range.
 */
namespace Reus.Model.AssetRules
{
    public enum BonusProperty
    {
        Flora,
        Food,
        Valuables,
        Mechanics,
        Danger,
        MaxHP,
        Population,
        ApathyRR,
        Wealth,
        GreedRR,
        Technology,
        ToxicityRR,
        Range
    }
}
