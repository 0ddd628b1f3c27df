namespace Reus.Model.Buffs
{
    /// <summary>
    /// A timed buff on a patch.
    /// </summary>
    public interface IPatchBuff : ITargetedBuff<Patch>
    {
    }
}
