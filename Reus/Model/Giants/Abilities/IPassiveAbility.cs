/*
 * A passive ability applied to a giant on a planet.
 */
namespace Reus.Model.Giants.Abilities
{
    public interface IPassiveAbility : IAbility
    {
        void Apply(Planet planet, Giant giant);
    }
}
