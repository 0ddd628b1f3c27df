namespace Reus.Model.AssetRules
{
    /// <summary>
    /// Marks a range that content may use for the rules of a civilization challenge.
    /// </summary>
    public interface IChallengeRangeProvider : IRangeProvider
    {
    }
}
