namespace Reus.Model.AssetRules
{
    /// <summary>
    /// A rule from content that is bound to the patch of the asset owning it.
    /// </summary>
    public interface IAssetRuleProvider : IRuleProvider<Patch>
    {
    }
}
