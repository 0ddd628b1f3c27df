/*
 * Which side receives an in-range boost: the source, the matching asset, or its patch.
 */
namespace Reus.Model.AssetRules
{
    public enum AssetInRangeBoostReceiver
    {
        Source,
        MatchingAsset,
        MatchingAssetPatch
    }
}
