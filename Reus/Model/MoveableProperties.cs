/*
 * Property keys for moving things: position, speeds and dead.
 */
namespace Reus.Model
{
    public enum MoveableProperties
    {
        Position = 0,
        MoveSpeed,
        Speed,
        Dead
    }
}
