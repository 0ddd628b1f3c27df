
/*
 * Earthquake settings are held entirely per level. They describe two waves, each with a radius in
 * patches, and for civilizations, military units and assets a base damage plus a reduction per
 * patch of distance.
 */
namespace Reus.Model.Giants.Settings
{
	internal class EarthquakeAbilitySettings : AbilitySettings
	{
		public EarthquakeAbilitySettings() { }
	}

	internal class EarthquakeAbilitySettingsLevel : AbilitySettingsLevel
	{
		public float Wave1CivBaseDamage;
		public float Wave1CivDamageReductionPerPatch;
		public float Wave1MilitaryBaseDamage;
		public float Wave1MilitaryDamageReductionPerPatch;
		public float Wave1AssetBaseDamage;
		public float Wave1AssetDamageReductionPerPatch;
		/// <summary>
		/// EarthquakeAbility.GetRange also uses this radius to report the ability's reach.
		/// </summary>
		public int Wave1Radius;

		public float Wave2CivBaseDamage;
		public float Wave2CivDamageReductionPerPatch;
		public float Wave2MilitaryBaseDamage;
		public float Wave2MilitaryDamageReductionPerPatch;
		public float Wave2AssetBaseDamage;
		public float Wave2AssetDamageReductionPerPatch;
		public int Wave2Radius;
	}
}
