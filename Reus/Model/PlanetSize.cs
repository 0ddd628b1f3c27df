/*
 * Named planet sizes, each tied to a fixed integer value.
 */
namespace Reus.Model
{
    public enum PlanetSize
    {
        Tiny = 50,
        Small = 75,
        Medium = 100,
        Large = 150,
    }
}
