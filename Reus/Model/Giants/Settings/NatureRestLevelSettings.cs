/*
 * Per-level settings with default values for range, regeneration, duration, and several boosts,
 * losses and reductions.
 */
namespace Reus.Model.Giants.Settings
{
	internal class NatureRestLevelSettings : AbilitySettingsLevel
	{
		public int Range = 4;

		public float RegenerationBase = 1f;

		public float Duration = 20f;

		public float FriendlyBoost = 1.0f;

		public float PenaltyBarLoss = 0.25f;

		public float DamageDecrease = 0.1f;

		public float TreeChance = 0.02f;

		public float ApathyReduction = 2f;
	}
}
