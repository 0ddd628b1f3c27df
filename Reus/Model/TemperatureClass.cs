/*
 * Temperature classes, from cold through temperate to warm.
 */
namespace Reus.Model
{
    public enum TemperatureClass
    {
        Cold,
        Temperate,
        Warm,
    }
}
