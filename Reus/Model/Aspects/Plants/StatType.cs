/*
 * Stat identifiers: patch stats, their RR forms, per-asset stats including AssetFloraRange, and
 * civilization stats such as Population and Toxicity.
 */
namespace Reus.Model.Aspects.Plants
{
    public enum StatType
    {
        Abundance,
        Valuables,
        Mechanics,
        Flora,
        Danger,
        ApathyRR,
        ToxicityRR,
        GreedRR,
        AssetAbundance,
        AssetValuables,
        AssetMechanics,
        AssetFlora,
        AssetFloraRange,
        AssetDanger,
        Population,
        Wealth,
        Technology,
        Apathy,
        Greed,
        Toxicity
    }
}
