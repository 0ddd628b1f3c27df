/*
 * The foreach target: either the patch or the source.
 */
namespace Reus.Model.AssetRules
{
    public enum ForeachTarget
    {
        Patch,
        Source
    }
}
