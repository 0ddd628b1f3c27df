
/*
 * Aspect of the Growth settings: adds only a per-level PopulationBonus to the shared aspect
 * settings.
 */
namespace Reus.Model.Giants.Settings
{
	internal class AspectOfTheGrowthSettings : AspectAbilitySettings
	{
		public AspectOfTheGrowthSettings() { }
	}

	internal class AspectOfTheGrowthSettingsLevel : AspectAbilitySettingsLevel
	{
		public float PopulationBonus;
	}
}
