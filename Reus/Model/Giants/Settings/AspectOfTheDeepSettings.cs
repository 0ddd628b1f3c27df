/*
 * Settings types for the AspectOfTheDeep ability, with a per-level wealth bonus.
 */
using Reus.Settings.Model;
using Reus.IO;

namespace Reus.Model.Giants.Settings
{
	class AspectOfTheDeepSettings : AspectAbilitySettings
	{
	}

	class AspectOfTheDeepSettingsLevel : AspectAbilitySettingsLevel
	{
		public float WealthBonus;
	}
}
