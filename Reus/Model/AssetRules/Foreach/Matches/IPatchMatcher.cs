/*
 * Creates a match handle for a single patch.
 */
namespace Reus.Model.AssetRules.Foreach.Matches
{
    public interface IPatchMatcher
    {
        IPatchMatcherHandle CreateHandle(Patch patch);
    }
}
