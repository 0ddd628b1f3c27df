
/*
 * Aspect of the Noble settings: a shared Duration plus a per-level WealthBonus.
 */
namespace Reus.Model.Giants.Settings
{
	internal class AspectOfTheNobleSettings : AspectAbilitySettings
	{
		public float Duration;
	}

	internal class AspectOfTheNobleSettingsLevel : AspectAbilitySettingsLevel
	{
		public float WealthBonus;
	}
}
