/*
 * Settings types for Aspect of the Predator; each level carries a wealth bonus value.
 */
using Reus.Settings;
using Reus.Settings.Model;

namespace Reus.Model.Giants.Settings
{
	internal class AspectOfThePredatorSettings : AspectAbilitySettings
	{
		
	}

	internal class AspectOfThePredatorSettingsLevel : AspectAbilitySettingsLevel
	{
		public float WealthBonus;
	}
}
