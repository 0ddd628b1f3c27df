
/*
 * Aspect of the Herd settings: adds only a per-level PopulationBonus to the shared aspect
 * settings.
 */
namespace Reus.Model.Giants.Settings
{
	internal class AspectOfTheHerdSettings : AspectAbilitySettings
	{
		public AspectOfTheHerdSettings() { }
	}

	internal class AspectOfTheHerdSettingsLevel : AspectAbilitySettingsLevel
	{
		public float PopulationBonus;
	}
}
