/*
 * Runs Aspect of the Toxic as a coroutine. After moving to the destination, if a charge remains,
 * the state blocks overriding and plays the Toxic animation with 0 as its second argument, where
 * the other aspects pass 0.3. At the Toxic event it spends one charge, plants genes and triggers
 * the planted effect on the giant's current patch, then waits for the animation to end.
 */
using Reus.Model.Giants.Settings;
using Reus.Settings.Model;

using System.Runtime.InteropServices;
using System.Collections;

namespace Reus.Model.Giants.States
{
	[Guid("F16A7985-1C7C-4985-AE67-F16C4C3F55D0")]
	internal class AspectOfTheToxicState : AspectState
	{
		private readonly IAbilitySettingsContainer<AspectOfTheToxicSettingsLevel, AspectOfTheToxicSettings> settings;
		private readonly Reus.Settings.Model.Ability ability;
		private readonly Patch patch;

		public AspectOfTheToxicState(
			Patch patch,
			IAbilitySettingsContainer<AspectOfTheToxicSettingsLevel, AspectOfTheToxicSettings> settings)
			: base(settings, Reus.Settings.Model.Ability.AspectOfTheToxic, patch)
		{
			this.settings = settings;
			this.patch = patch;
			this.ability = Reus.Settings.Model.Ability.AspectOfTheToxic;
		}

		public override IEnumerator OnProcess(Giant giant)
		{
			var level = settings.GetLevel(giant, ability);
			yield return new MoveState(Destination);
			if(giant.Abilities[ability].HasCharges)
			{
				IsOverridable = false;
				var context = giant.Animation.Play("Aspect of the Toxic", 0f);
				yield return context.WaitForNamedEvent("Toxic");
				giant.Abilities[ability].NumCharges--;
				PlantGenes(giant);
				giant.Patch.Trigger("AspectOfTheToxic_Planted");
				yield return context.WaitForEnd();
			}
		}
	}
}
