namespace Reus.Model.AssetRules
{
    /// <summary>
    /// Marks a rule that content may give to animal sources.
    /// </summary>
    public interface IAnimalAssetRuleProvider : IAssetRuleProvider
    {
    }
}
