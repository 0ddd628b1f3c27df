/*
 * Property keys for a planet, from comets and prosperity to mission, game mode and nomads.
 */
namespace Reus.Model
{
	public enum PlanetProperties
	{
        NumComets = 0,
		Prosperity,
		MaxProsperity,
        ProsperityTriggers,
		Mission,
        GameMode,

        AdvertisedUnlocks,
        AvailableNomads,
	}
}
