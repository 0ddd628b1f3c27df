/*
 * Runs one use of Aspect of the Reaction as a coroutine. The giant walks to the destination,
 * spends a charge at the animation's named event and plants genes. If the patch lies inside its
 * owner's city center, the owner also gets the level's technology bonus at once.
 */
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using Reus.Model.Civilizations;
using Reus.Model.Giants.Settings;
using Reus.Settings.Model;

namespace Reus.Model.Giants.States
{
	[Guid("06EA81E1-5ED8-4410-BE4D-5FDC6313E9A5")]
	internal class AspectOfTheReactionState : AspectState
	{
		private readonly Patch patch;
		private readonly IAbilitySettingsContainer<AspectOfTheReactionSettingsLevel, AspectOfTheReactionSettings> settings;
		private readonly Ability ability;

		public AspectOfTheReactionState(Patch patch, IAbilitySettingsContainer<AspectOfTheReactionSettingsLevel, AspectOfTheReactionSettings> settings)
			: base(settings, Ability.AspectOfTheReaction, patch)
		{
			this.patch = patch;
			this.settings = settings;
			ability = Ability.AspectOfTheReaction;
		}

		public override IEnumerator OnProcess(Giant giant)
		{
			// The level is read before the move, so the bonus comes from the level the ability had
			// when this state started.
			var settingsLevel = settings.GetLevel(giant, ability);
			yield return new MoveState(Destination);
			if (giant.Abilities[ability].HasCharges)
			{
				var context = giant.Animation.Play("Aspect of the Reaction", 0.3f, false);
				IsOverridable = false;
				yield return context.WaitForNamedEvent("Reaction");
				giant.Abilities[ability].NumCharges--;
				PlantGenes(giant);
				giant.Patch.Trigger("AspectOfTheReaction_Planted");

				var owner = patch.Owner;
				// The bonus needs two things: the patch must have an owner, and it must be part of
				// that owner's city center. A patch outside the center, or one with no owner, gets
				// the genes but no technology.
				if (owner != null && owner.CityCenter.Contains(patch))
				{
					owner.IncreaseStatInstantly(CivMainStat.Technology, settingsLevel.TechBonus, false);
				}

				yield return context.WaitForEnd();
			}
		}
	}
}
