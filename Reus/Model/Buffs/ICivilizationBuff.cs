using Reus.Model.Civilizations;

namespace Reus.Model.Buffs
{
    /// <summary>
    /// A timed buff on a settlement.
    /// </summary>
    public interface ICivilizationBuff : ITargetedBuff<Civilization>
    {
    }
}
