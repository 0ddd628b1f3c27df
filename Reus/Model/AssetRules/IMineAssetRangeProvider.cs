namespace Reus.Model.AssetRules
{
    /// <summary>
    /// Marks a range that content may use for the rules of a mine.
    /// </summary>
    public interface IMineAssetRangeProvider : IRangeProvider
    {
    }
}
