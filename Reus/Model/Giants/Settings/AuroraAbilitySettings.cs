
/*
 * Aurora settings. Speed, time, width and base healing are shared by all levels, while each level
 * adds a healing modifier, a speed bonus and a duration.
 */
namespace Reus.Model.Giants.Settings
{
	public class AuroraAbilitySettings : AbilitySettings
	{
		public float Speed;
		public float Time;
		public float Width;
		public float HealingPowerBase;
	}

	public class AuroraAbilitySettingsLevel : AbilitySettingsLevel
	{
		public float HealingPowerModifier;
		public float SpeedBonusPercentage;
		public float Duration;
	}
}
