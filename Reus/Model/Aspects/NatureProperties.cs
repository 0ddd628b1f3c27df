/*
 * Nature stat keys: abundance, valuables, mechanics and danger, numbered from zero.
 */
namespace Reus.Model.Aspects
{
    public enum NatureProperties
    {
        Abundance = 0,
        Valuables,
        Mechanics,
        Danger
    }
}
