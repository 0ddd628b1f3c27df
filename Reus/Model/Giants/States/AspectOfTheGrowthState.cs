/*
 * Runs Aspect of the Growth as a coroutine. The giant moves to the destination. If a charge
 * remains, the animation plays to its end while the state cannot be overridden. Then one charge is
 * spent, the planted effect is triggered on the giant's current patch, and PlantGenes from the
 * AspectState base is called.
 */
using Reus.Model.Giants.Settings;
using Reus.Settings.Model;

using System.Runtime.InteropServices;
using System.Collections;

namespace Reus.Model.Giants.States
{
	[Guid("9945C19F-F4BB-4514-860B-692DC14936BC")]
	internal class AspectOfTheGrowthState : AspectState
	{
		private readonly Patch patch;
		private readonly IAbilitySettingsContainer<AspectOfTheGrowthSettingsLevel, AspectOfTheGrowthSettings> settings;

		public AspectOfTheGrowthState(
			Patch patch,
			IAbilitySettingsContainer<AspectOfTheGrowthSettingsLevel, AspectOfTheGrowthSettings> settings)
			: base(settings, Reus.Settings.Model.Ability.AspectOfTheGrowth, patch)
		{
			this.patch = patch;
			this.settings = settings;
		}

		public override IEnumerator OnProcess(Giant giant)
		{
			var level = settings.GetLevel(giant,ab);	

			yield return new MoveState(Destination);
			if(giant.Abilities[ab].HasCharges)
			{
				var context = giant.Animation.Play("Aspect of the Growth", 0.3f);
				IsOverridable = false;
				// Waiting for the whole animation before spending the charge differs from the
				// Herd, Noble and Toxic states, which spend it at a named event partway through.
				yield return context.WaitForEnd();
				giant.Abilities[ab].NumCharges--;
				giant.Patch.Trigger("AspectOfTheGrowth_Planted");
				PlantGenes(giant);
			}
		}
	}
}
