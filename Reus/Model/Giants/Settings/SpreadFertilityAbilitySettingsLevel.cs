namespace Reus.Model.Giants.Settings
{
    /// <summary>
    /// The fertility boost a patch gets: per-rarity boosts, the asset type boosted and how long,
    /// in seconds.
    /// </summary>
    internal class SpreadFertilityAbilitySettingsLevel : AbilitySettingsLevel
    {
        public int CommonBoost;
        public int UncommonBoost;
        public int RareBoost;
        public int SuperRareBoost;
        public int MegaRareBoost;
        public NatureAssetType Type = NatureAssetType.All;
        public double Duration;
    }
}
