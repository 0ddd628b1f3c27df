/*
 * Aspect rarity tiers, ordered from Common up to UltraRare.
 */
namespace Reus.Model.Aspects
{
    public enum AspectRarity
    {
        Common,
        Uncommon,
        Rare,
        SuperRare,
        MegaRare,
        UltraRare
    }
}
