/*
 * How per-match values are combined: summed or taking the maximum.
 */
namespace Reus.Model.AssetRules.Foreach
{
    public enum TotalOperation
    {
        Sum,
        Max,
    }
}
