using Reus.Model.Giants;

namespace Reus.Model.Buffs
{
    /// <summary>
    /// A buff held by a giant, in its Buffs.
    /// </summary>
    public interface IGiantBuff : ITargetedBuff<Giant>
    {
    }
}
