/*
 * Casts an aurora from where the giant stands, without moving. If a charge remains, at the Splash
 * event one charge is spent, a direction is chosen, and the planet's aurora collection creates an
 * aurora at the giant's patch from the shared settings and current level. The state then waits for
 * the animation to end.
 */
using Reus.Model.Giants.Settings;
using Reus.Settings.Model;

using System.Runtime.InteropServices;
using System.Collections;
using System;

namespace Reus.Model.Giants.States
{
	[Guid("A0D9050F-B0AD-4282-BE6E-FC09F74547ED")]
	internal class AuroraState : CoroutineState
	{
		private readonly Reus.Settings.Model.Ability ability;
		private readonly Patch patch;
		private readonly IAbilitySettingsContainer<AuroraAbilitySettingsLevel, AuroraAbilitySettings> settings;

		public AuroraState(
			Reus.Settings.Model.Ability ability,
			Patch patch,
			IAbilitySettingsContainer<AuroraAbilitySettingsLevel, AuroraAbilitySettings> settings)
		{
			this.ability = ability;
			this.patch = patch;
			this.settings = settings;
		}

		public override string Name
		{
			get { return "Aurora"; }
		}

		public override IEnumerator OnProcess(Giant giant)
		{
			if(giant.Abilities[ability].HasCharges)
			{
				IsOverridable = false;
				var context = giant.Animation.Play("Aurora", 0f);
				yield return context.WaitForNamedEvent("Splash");
				giant.Abilities[ability].NumCharges--;
				bool right = true;
				// The difference wraps: if its magnitude is over 0.5 it is moved one unit toward
				// zero, so 0.8 becomes -0.2. A positive result sets right to false.
				var dirDiff = patch.RelativeIndex - giant.Position;
				if (Math.Abs(dirDiff) > 0.5f)
				{
					dirDiff -= Math.Sign(dirDiff);
				}
				if (dirDiff > 0)
				{
					right = false;
				}
				giant.Planet.Auroras.Create(
					giant, 
					giant.Patch,
					settings.Settings, 
					settings.GetLevel(giant, ability),
					right);

				//Visual
				giant.Patch.Trigger("Aurora_Start");
				yield return context.WaitForEnd();
			}
		}

		public override void OnExit(Giant giant, TimeSpan totalGameTime)
		{
			base.OnExit(giant, totalGameTime);
		}
	}
}
