/*
 * Runs one use of Aspect of the Predator as a coroutine. The giant first walks to the destination,
 * then plays the animation, spends a charge at the animation's named event, plants genes and fires
 * a patch trigger.
 */
using System.Collections;
using System.Runtime.InteropServices;
using Reus.Model.Civilizations;
using Reus.Model.Giants.Settings;
using Reus.Settings.Model;

namespace Reus.Model.Giants.States
{
	[Guid("94DEFD88-F951-42E4-8ABA-DC2D35535E1C")]
	internal class AspectOfThePredatorState : AspectState
	{
		private readonly Patch patch;
		private readonly IAbilitySettingsContainer<AspectOfThePredatorSettingsLevel, AspectOfThePredatorSettings> settings;

		public AspectOfThePredatorState(Patch patch, IAbilitySettingsContainer<AspectOfThePredatorSettingsLevel, AspectOfThePredatorSettings> settings)
			: base(settings, Ability.AspectOfThePredator, patch)
		{
			this.patch = patch;
			this.settings = settings;
		}

		public override IEnumerator OnProcess(Giant giant)
		{
			var settingsLevel = this.settings.GetLevel(giant, Ability);
			// The move runs even when no charges remain, so the giant still walks to the target.
			yield return new MoveState(Destination);
			if (giant.Abilities[Ability].HasCharges)
			{
				var context = giant.Animation.Play("Aspect of the Predator", 0.3f, false);
				// Set once the animation starts, so another state cannot interrupt the giant
				// partway through the effect.
				IsOverridable = false;
				yield return context.WaitForNamedEvent("Predator");
				// The charge is spent only after the named animation event is reached, not when
				// the animation starts.
				giant.Abilities[Ability].NumCharges--;
				PlantGenes(giant);
				giant.Patch.Trigger("AspectOfThePredator_Planted");
				yield return context.WaitForEnd();
			}
		}
	}
}
