namespace Reus.Model.Buffs
{
    /// <summary>
    /// A timed buff on a patch's fertility boost.
    /// </summary>
    public interface IFertilityBuff : ITargetedBuff<FertilityBoost>
    {
    }
}
