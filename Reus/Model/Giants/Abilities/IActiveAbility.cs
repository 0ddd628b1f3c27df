namespace Reus.Model.Giants.Abilities
{
    /// <summary>
    /// An ability the player casts, as opposed to a passive one; its kind (patch, range or item)
    /// says what it is cast on.
    /// </summary>
    public interface IActiveAbility : IAbility
    {
    }
}
