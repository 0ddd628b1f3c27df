namespace Reus.Model.Buffs
{
    /// <summary>
    /// A timed buff on a nature asset.
    /// </summary>
    public interface INatureAssetBuff : ITargetedBuff<NatureAsset>
    {
    }
}
