/*
 * Defines the create-ocean settings, the per-level health bonus and the ability itself. A cast
 * creates a CreateOceanState for the target patch, and the ability reports the patches within the
 * configured radius. It rates a cast by how many patches in range are not ocean. Upgrading or
 * downgrading replaces the giant's max-health modifier with one built for the new level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Reus.Model.Giants.States;

namespace Reus.Model.Giants.Abilities
{
	public class CreateOceanSettings : AbilitySettings
	{
		public int Radius;
		public float HPPerDiscipline;
		public float MountainPatchDeclineTime;
		public float DamagePerTick;
		public float SecondsPerTick;
	}

	public class CreateOceanAbilitySettingsLevel : AbilitySettingsLevel
	{
		public float HPBaseBonus;
		public float ExpandTime;
	}

    [Ability(Reus.Settings.Model.Ability.CreateOcean, "CreateOcean")]
    internal class CreateOceanAbility : ActiveAbility, IActiveRangeAbility, IActivePatchAbility
	{
		private readonly IAbilitySettingsContainer<CreateOceanAbilitySettingsLevel, CreateOceanSettings> settings;
		/// <summary>
		/// Holds the modifier this ability last added to the giant's MaxHealth, so the next level
		/// change can remove it; it is null until the first bonus is created.
		/// </summary>
		private AdditiveValueChainModifier healthUpgrade;

		public IState CreateState(Giant giant, Patch patch)
		{
			return new CreateOceanState(Reus.Settings.Model.Ability.CreateOcean, settings, patch);
		}

		public IEnumerable<Patch> GetRange(Giant giant, Patch patch, int modifier = 0)
		{
			return giant.Planet.Surface.GetRange(patch, settings.Settings.Radius + modifier);
		}

		public CreateOceanAbility(IAbilitySettingsContainer<CreateOceanAbilitySettingsLevel, CreateOceanSettings> settings)
		{
			this.settings = settings;
		}

		public override IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings { get { return settings; } }

		public override void OnUpgraded(int oldLevel, int newLevel, Giant giant)
		{
			InvalidateHealthBonus(newLevel, giant);
		}

		public override void OnDowngraded(int oldLevel, int newLevel, Giant giant)
		{
			InvalidateHealthBonus(newLevel, giant);
		}

		public void InvalidateHealthBonus(int level, Giant giant)
		{
			// Removing before adding keeps at most one bonus from this ability in the health
			// chain.
			if (giant.MaxHealth.Contains(healthUpgrade))
				giant.MaxHealth.Remove(healthUpgrade);

			// At level 0 or below only the removal happens, leaving the giant with no bonus from
			// this ability.
			if (level > 0)
			{
				// The bonus amount comes from settings.GetLevel for this giant; the level argument
				// only decides whether a bonus is added.
				healthUpgrade = new AdditiveValueChainModifier(
					settings.GetLevel(giant, Reus.Settings.Model.Ability.CreateOcean).HPBaseBonus,
					ValueChainModifierPriority.Aspect);
				giant.MaxHealth.Add(healthUpgrade);
			}
		}

		public AbilityEffectiveness CalculateEffectiveness(Giant giant, Patch patch)
		{
			if (CanConvert(patch))
				return AbilityEffectiveness.Effective;

			Patch[] patches = GetRange(giant, patch).ToArray();
			int wayerPatches = patches.Count(CanConvert);

			if (wayerPatches == 0)
				return AbilityEffectiveness.NoEffect;

			// Uses the same half-the-range rule as the mountain ability. With 9 patches in range,
			// at least 4 non-ocean patches give Effective.
			return (patches.Length >> 1) <= wayerPatches ? AbilityEffectiveness.Effective : AbilityEffectiveness.Ineffective;
		}

		private static bool CanConvert(Patch patch)
		{
			switch (patch.Type)
			{
				case Reus.Settings.Model.PatchType.Wasteland:
				case Reus.Settings.Model.PatchType.Forest:
				case Reus.Settings.Model.PatchType.Grass:
				case Reus.Settings.Model.PatchType.Swamp:
				case Reus.Settings.Model.PatchType.Desert:
				case Reus.Settings.Model.PatchType.Mountain:
					return true;
				case Reus.Settings.Model.PatchType.Ocean:
					return false;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
