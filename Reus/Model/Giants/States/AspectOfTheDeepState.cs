/*
 * Runs the AspectOfTheDeep action as a coroutine driven by the giant's state processing. The giant
 * first moves to the destination. If the ability still has charges when it arrives, the state
 * plays an animation that cannot be interrupted, spends one charge and plants genes. It then fires
 * a trigger on the giant's patch.
 */
using System.Runtime.InteropServices;
using System.Collections;
using Reus.IO;
using Reus.Model.Giants.Settings;

namespace Reus.Model.Giants.States
{
	/// <summary>
	/// Aspect of the deep.
	/// </summary>
	[Guid("33EA8ABA-293F-4B7F-A9D7-0CB72171CFC0")]
	internal class AspectOfTheDeepState : AspectState
	{
		private readonly Patch patch;
		private readonly IAbilitySettingsContainer<
			AspectOfTheDeepSettingsLevel, AspectOfTheDeepSettings> settings;

		public AspectOfTheDeepState(Patch patch, IAbilitySettingsContainer<AspectOfTheDeepSettingsLevel, AspectOfTheDeepSettings> settings) :
			base(settings, Reus.Settings.Model.Ability.AspectOfTheDeep, patch)
		{
			this.patch = patch;
			this.settings = settings;
			
		}
		
		public override IEnumerator OnProcess(Giant giant)
		{
			AspectOfTheDeepSettingsLevel levelSettings = this.settings.GetLevel(giant, Ability);

			// Charges are checked only after the move, so arriving with no charges ends the state
			// without playing the animation or spending a charge.
			yield return new MoveState(this.Destination, 0);

			if (giant.Abilities[Ability].HasCharges)
			{
				var animationContext = giant.Animation.Play("Aspect of the Toxic");
				// This is set before the wait, so no other state can cut off the animation once it
				// has started.
				IsOverridable = false;
				yield return animationContext.WaitForEnd();

				// The charge is spent only after the animation has finished.
				giant.Abilities[this.Ability].NumCharges--;
				PlantGenes(giant, null);
				giant.Patch.Trigger("AspectOfTheCrystal_Planted");
			}
		}
	}
}
