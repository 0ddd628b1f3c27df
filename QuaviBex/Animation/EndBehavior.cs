/*
 * Lists two end behaviors, Remove and Freeze; Stop is an alias of Remove, while Retain and Hold
 * are aliases of Freeze.
 */
namespace QuaviBex.Animation
{
    public enum EndBehavior
    {
        Remove,
        Freeze,
        Stop = Remove,
        Retain = Freeze,
        Hold = Freeze
    }
}
