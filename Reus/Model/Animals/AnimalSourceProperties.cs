/*
 * Property keys for animal sources; Range is the only key, fixed at 0.
 */
namespace Reus.Model.Animals
{
    public enum AnimalSourceProperties
    {
        Range = 0
    }
}
