/*
 * Runs Aspect of the Noble as a coroutine. The giant moves to the target patch and, if a charge
 * remains, plays Rare Bonds. At its Bonds event one charge is spent, genes are planted and the
 * planted effect triggers. If the patch lies in its owner's city centre, that civilization
 * immediately gains the level's WealthBonus in wealth.
 */
using Reus.Model.Civilizations;
using Reus.Model.Giants.Settings;
using Reus.Settings.Model;

using System.Runtime.InteropServices;
using System.Collections;
using System.Linq;

namespace Reus.Model.Giants.States
{
	[Guid("38E70673-37E8-41A4-974C-4AE84B909E00")]
	internal class AspectOfTheNobleState : AspectState
	{
		private readonly Patch patch;

		private IAbilitySettingsContainer<AspectOfTheNobleSettingsLevel, AspectOfTheNobleSettings> settings;

		public AspectOfTheNobleState(
			Patch patch,
			IAbilitySettingsContainer<AspectOfTheNobleSettingsLevel, AspectOfTheNobleSettings> settings)
			: base(settings, Reus.Settings.Model.Ability.AspectOfTheNoble, patch)
		{
			this.patch = patch;
			this.settings = settings;
		}

		public override IEnumerator OnProcess(Giant giant)
		{
			yield return new MoveState(patch);
			if(giant.Abilities[ab].HasCharges)
			{
				var context = giant.Animation.Play("Rare Bonds", 0.3f);
				IsOverridable = false;
				yield return context.WaitForNamedEvent("Bonds");
				// The level is read at the event, after the walk and the animation lead-up, not
				// when the state starts.
				var level = settings.GetLevel(giant, ab);
				giant.Abilities[ab].NumCharges--;
				PlantGenes(giant);
				patch.Trigger("AspectOfTheNoble_Planted");
				var ownerCiv = patch.Owner;
				if(ownerCiv != null && ownerCiv.CityCenter.Contains(patch))
				{
					ownerCiv.IncreaseStatInstantly(CivMainStat.Wealth, level.WealthBonus,false,false);
				}
				yield return context.WaitForEnd();
			}
		}
	}
}
