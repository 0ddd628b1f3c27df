/*
 * Runs Aspect of the Herd as a coroutine. After moving to the destination, if a charge remains,
 * the Herd animation plays. At its Herd event one charge is spent, PlantGenes runs and the planted
 * effect is triggered on the stored target patch rather than the giant's patch. The state then
 * waits for the animation to end.
 */
using Reus.Model.Giants.Settings;
using Reus.Settings.Model;
using System.Runtime.InteropServices;
using System.Collections;
using Microsoft.Xna.Framework;

namespace Reus.Model.Giants.States
{
	[Guid("9F1A2C2B-C75D-4857-A8CC-BC3C589DC1A4")]
	internal class AspectOfTheHerdState : AspectState
	{
		private readonly Patch patch;
		private readonly IAbilitySettingsContainer<AspectOfTheHerdSettingsLevel, AspectOfTheHerdSettings> settings;
		private readonly Reus.Settings.Model.Ability ability;

		public AspectOfTheHerdState(
			Patch patch,
			IAbilitySettingsContainer<AspectOfTheHerdSettingsLevel, AspectOfTheHerdSettings> settings)
			: base(settings, Reus.Settings.Model.Ability.AspectOfTheHerd, patch)
		{
			this.patch = patch;
			this.settings = settings;
			ability = Reus.Settings.Model.Ability.AspectOfTheHerd;
		}

		public override IEnumerator OnProcess(Giant giant)
		{
			var level = settings.GetLevel(giant,ability);
			yield return new MoveState(Destination);
			if(giant.Abilities[ability].HasCharges)
			{
				var context = giant.Animation.Play("Aspect of the Herd", 0.3f);
				IsOverridable = false;
				yield return context.WaitForNamedEvent("Herd");
				giant.Abilities[ability].NumCharges--;
				PlantGenes(giant);
				patch.Trigger("AspectOfTheHerd_Planted");
				yield return context.WaitForEnd();
			}
		}
	}
}
