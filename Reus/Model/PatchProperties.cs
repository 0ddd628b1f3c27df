/*
 * Keys for a patch's properties: terrain and climate, nature stats, owner and assets, and
 * challenge, ambassador and upgrade state.
 */
namespace Reus.Model
{
    public enum PatchProperties
    {
        /// <summary>
        /// Type is fixed at 0 and each later member counts up by one, so inserting a member shifts
        /// every value after it.
        /// </summary>
        Type = 0,
        FertileType,
        Temperature,
        Elevation,
        LakeLevel,
        Water,
        Fertility,
        TemperatureClass,
        Valuables,
        Mechanics,
        Abundance,
        Flora,

        TintColor,
        AnimalSource,
        Owner,
        Mine,
        Swampiness,
        Danger,
        GrowthSpeed,
        InfluencingAnimalSources,
        Awesomeness,

        FloraAsset,
        HasChallenge,
        Challenge,
        SpecialAsset,
        AmbassadorLevelUpgrade,
        Upgrade,
        Ambassador,
        HasAdvertisedEvolution,
        Boost,
    }
}
