/*
 * Readable stat identifiers grouped as patch, asset and animal values; the animal group has no
 * Flora or ApathyRR entry.
 */
namespace Reus.Model.AssetRules
{
    public enum ReadStatType
    {
        Abundance,
        Valuables,
        Mechanics,
        Flora,
        Danger,
        ApathyRR,

        AssetAbundance,
        AssetValuables,
        AssetMechanics,
        AssetFlora,
        AssetDanger,
        AssetApathyRR,

        AnimalAbundance,
        AnimalValuables,
        AnimalMechanics,
        AnimalDanger,
    }
}
