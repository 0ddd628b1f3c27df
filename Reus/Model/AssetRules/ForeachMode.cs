/*
 * The two foreach modes: Oneach and Foreach.
 */
namespace Reus.Model.AssetRules
{
    public enum ForeachMode
    {
        Oneach,
        Foreach
    }
}
