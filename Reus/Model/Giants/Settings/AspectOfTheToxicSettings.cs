
/*
 * Aspect of the Toxic settings: adds only a per-level TechBonus to the shared aspect settings.
 */
namespace Reus.Model.Giants.Settings
{
	internal class AspectOfTheToxicSettings : AspectAbilitySettings
	{
		public AspectOfTheToxicSettings() { }
	}

	internal class AspectOfTheToxicSettingsLevel : AspectAbilitySettingsLevel
	{
		public float TechBonus;
	}
}
