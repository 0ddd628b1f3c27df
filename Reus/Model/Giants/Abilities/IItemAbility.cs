/*
 * An active ability that creates a giant state for an item.
 */
namespace Reus.Model.Giants.Abilities
{
    public interface IItemAbility<out T> : IActiveAbility, IAbility
        where T : IItem
    {
        IState CreateState(Giant giant, IItem item);
    }
}
