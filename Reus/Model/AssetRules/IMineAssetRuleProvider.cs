namespace Reus.Model.AssetRules
{
    /// <summary>
    /// Marks a rule that content may give to mines.
    /// </summary>
    public interface IMineAssetRuleProvider : IAssetRuleProvider
    {
    }
}
