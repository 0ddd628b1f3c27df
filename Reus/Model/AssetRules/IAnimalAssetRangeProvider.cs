namespace Reus.Model.AssetRules
{
    /// <summary>
    /// Marks a range that content may use for the rules of an animal source.
    /// </summary>
    public interface IAnimalAssetRangeProvider : IRangeProvider
    {
    }
}
