namespace Reus.Model.AssetRules
{
    /// <summary>
    /// Marks a rule that content may give to civilization challenges.
    /// </summary>
    public interface IChallengeRuleProvider : IAssetRuleProvider
    {
    }
}
