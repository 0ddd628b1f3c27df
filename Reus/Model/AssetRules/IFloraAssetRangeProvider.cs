namespace Reus.Model.AssetRules
{
    /// <summary>
    /// Marks a range that content may use for the rules of a flora asset.
    /// </summary>
    public interface IFloraAssetRangeProvider : IRangeProvider
    {
    }
}
