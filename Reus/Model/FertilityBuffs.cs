/*
 * Buff name strings for fertility boosts, one per rarity from Common to MegaRare; AspectRarity's
 * UltraRare has none.
 */
namespace Reus.Model
{
    public static class FertilityBuffs
    {
        public const string CommonBoost = "CommonBoost";
        public const string UncommonBoost = "UncommonBoost";
        public const string RareBoost = "RareBoost";
        public const string SuperRareBoost = "SuperRareBoost";
        public const string MegaRareBoost = "MegaRareBoost";
    }
}
