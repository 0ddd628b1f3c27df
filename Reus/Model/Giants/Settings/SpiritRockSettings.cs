

/*
 * Aspect ability settings that add flat damage values for civilizations, military units and
 * assets.
 */
namespace Reus.Model.Giants.Settings
{
	internal class SpiritRockSettings : AspectAbilitySettings
	{
		public float CivDamage;

		public float MilitaryDamage;

		public float AssetDamage;
	}
}
