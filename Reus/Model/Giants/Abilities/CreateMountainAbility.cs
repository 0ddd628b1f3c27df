/*
 * Defines the raise-mountain settings and the ability itself. A cast creates a CreateMountainState
 * for the target patch. The ability reports the patches within the configured radius and rates a
 * cast by how many patches in range are not already mountain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Reus.Model.Giants.States;

namespace Reus.Model.Giants.Abilities
{
	public class RaiseMountainSettings : AbilitySettings
	{
		public int Radius;
		public int DesertRadius;
		public float DamagePerTick;
		public float SecondsPerTick;
	}

    [Ability(Reus.Settings.Model.Ability.RaiseMountain, "RaiseMountain")]
    internal class CreateMountainAbility : ActiveAbility, IActiveRangeAbility, IActivePatchAbility
	{
		private readonly IAbilitySettingsContainer<AbilitySettingsLevel, RaiseMountainSettings> settings;

		public CreateMountainAbility(IAbilitySettingsContainer<AbilitySettingsLevel, RaiseMountainSettings> settings)
		{
			this.settings = settings;
		}

		public IState CreateState(Giant giant, Patch patch)
		{
			return new CreateMountainState(Reus.Settings.Model.Ability.RaiseMountain, patch, settings);
		}

		public IEnumerable<Patch> GetRange(Giant giant, Patch patch, int modifier = 0)
		{
			// The modifier shifts the configured radius; for example, Radius 2 with modifier 1
			// asks the surface for radius 3.
			return giant.Planet.Surface.GetRange(patch, settings.Settings.Radius + modifier);
		}

		public override IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings { get { return settings; } }

		public override void OnUpgraded(int oldLevel, int newLevel, Giant giant)
		{
		}

		public override void OnDowngraded(int oldLevel, int newLevel, Giant giant)
		{
		}

		public AbilityEffectiveness CalculateEffectiveness(Giant giant, Patch patch)
		{
			// A convertible target patch alone is enough for Effective, whatever its neighbours
			// are.
			if (CanConvert(patch))
				return AbilityEffectiveness.Effective;

			Patch[] patches = GetRange(giant, patch).ToArray();
			int mountainPatches = patches.Count(CanConvert);

			if (mountainPatches == 0)
				return AbilityEffectiveness.NoEffect;

			// The bar is half the range, rounded down by the shift. With 7 patches in range, 3
			// convertible ones give Effective and 2 give Ineffective.
			return (patches.Length >> 1) <= mountainPatches ? AbilityEffectiveness.Effective : AbilityEffectiveness.Ineffective;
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
				case Reus.Settings.Model.PatchType.Ocean:
					return true;
				case Reus.Settings.Model.PatchType.Mountain:
					return false;
				default:
					// A patch type outside the listed cases throws instead of counting as
					// unconvertible.
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
