/*
 * Settings types for Aspect of the Reaction; each level carries a technology bonus value.
 */
using Reus.Settings;
using Reus.Settings.Model;

namespace Reus.Model.Giants.Settings
{
	internal class AspectOfTheReactionSettings : AspectAbilitySettings
	{
		
	}

	internal class AspectOfTheReactionSettingsLevel : AspectAbilitySettingsLevel
	{
		public float TechBonus;
	}
}
