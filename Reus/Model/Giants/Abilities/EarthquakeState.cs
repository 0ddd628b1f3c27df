/*
 * Runs an earthquake as a coroutine. The giant first walks to the target patch. If a charge
 * remains, the Earthquake animation plays: at Impact1 one charge is spent and the first wave hits,
 * and at Impact2 the second wave hits. Each wave goes through Damage, which hurts challenges, city
 * centres, special assets and military units within the wave's radius, with damage falling off
 * linearly with distance from the target patch. Both waves use settings from the giant's level,
 * read once after the move.
 */
using Reus.Model.Civilizations;
using Reus.Model.Giants.States;
using Reus.Model.Giants.Settings;
using Reus.Settings.Model;

using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Reus.Model.Giants.Abilities
{
	[Guid("75833A38-BBD1-4DF5-AE9B-E548019838A6")]
	internal class EarthquakeState : CoroutineState
	{
		private readonly Reus.Settings.Model.Ability ability;
		private readonly Patch patch;
		private readonly IAbilitySettingsContainer<EarthquakeAbilitySettingsLevel, EarthquakeAbilitySettings> settings;

		public override string Name
		{
			get
			{
				return "Earthquake";
			}
		}

		public EarthquakeState(
			Reus.Settings.Model.Ability ability,
			Patch patch,
			IAbilitySettingsContainer<EarthquakeAbilitySettingsLevel, EarthquakeAbilitySettings> settings)
		{
			this.ability = ability;
			this.patch = patch;
			this.settings = settings;
		}


		public override IEnumerator OnProcess(Giant giant)
		{
			yield return new MoveState(patch);
			if(giant.Abilities[ability].HasCharges)
			{
				var eqSettings = settings.GetLevel(giant, ability);
				var context = giant.Animation.Play("Earthquake", 0.3f);
				yield return context.WaitForNamedEvent("Impact1");
				IsOverridable = false;
				giant.Abilities[ability].NumCharges--;
				Damage(giant, eqSettings.Wave1Radius, eqSettings.Wave1CivBaseDamage, eqSettings.Wave1CivDamageReductionPerPatch,
					eqSettings.Wave1AssetBaseDamage, eqSettings.Wave1AssetDamageReductionPerPatch, eqSettings.Wave1MilitaryBaseDamage, eqSettings.Wave1MilitaryDamageReductionPerPatch);
				yield return context.WaitForNamedEvent("Impact2");
				Damage(giant, eqSettings.Wave2Radius, eqSettings.Wave2CivBaseDamage, eqSettings.Wave2CivDamageReductionPerPatch,
					eqSettings.Wave2AssetBaseDamage, eqSettings.Wave2AssetDamageReductionPerPatch, eqSettings.Wave2MilitaryBaseDamage, eqSettings.Wave2MilitaryDamageReductionPerPatch);
				yield return context.WaitForEnd();
				yield return null;
			}
		}

		public void Damage(
			Giant giant,
			int radius,
			float civBaseDamage,
			float civDamageReductionPerPatch,
			float assetBaseDamage,
			float assetDamageReductionPerPatch,
			float militaryBaseDamage,
			float militaryDamageReductionPerPatch
			)
		{
			// Records the civilizations already hurt in this wave. A civilization whose city
			// centre covers several patches in range is then hurt and rumbled once, because Add
			// returns false on a repeat.
			var hurtCivs = new HashSet<object>();
			foreach(var p in giant.Planet.Surface.GetRange(patch, radius))
			{
				// For example, with a base of 10, a reduction of 2 and a patch 3 away, the damage
				// is 10 - 3 * 2 = 4. Nothing clamps the result, so a large distance yields a
				// negative value.
				var assdam = assetBaseDamage - (patch.GetDistance(p) * assetDamageReductionPerPatch);
				var civdam = civBaseDamage - (patch.GetDistance(p) * civDamageReductionPerPatch);
				if(p.HasChallenge)
				{
					p.Challenge.Hurt(civdam);
				}
				if(p.IsCityCenter && hurtCivs.Add(p.Owner))
				{
					p.Owner.Hurt(civdam);
					p.Owner.RumbleBuildings(2f);
				}
				if(p.SpecialAsset != null)
				{
					p.SpecialAsset.Hurt(assdam);
				}
				p.Trigger("Earthquake_Damage");
			}
			var un = giant.Planet.Civilizations.SelectMany(c => c.MilitaryUnits);
			foreach(var u in un)
			{
				var distance = u.GetDistance(patch.Index);
				if(distance <= radius)
				{
					var dam = militaryBaseDamage - (distance * militaryDamageReductionPerPatch);
					u.Hurt(dam);
				}
			}
		}
	}
}
