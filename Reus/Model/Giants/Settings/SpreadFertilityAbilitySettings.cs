/*
 * Shared settings of the fertility ability, adding nothing to the base's guy reactions.
 */
namespace Reus.Model.Giants.Settings
{
    internal class SpreadFertilityAbilitySettings : AbilitySettings
    {
    }
}
