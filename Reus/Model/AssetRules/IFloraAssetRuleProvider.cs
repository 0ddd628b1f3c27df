namespace Reus.Model.AssetRules
{
    /// <summary>
    /// Marks a rule that content may give to flora assets.
    /// </summary>
    public interface IFloraAssetRuleProvider : IAssetRuleProvider
    {
    }
}
