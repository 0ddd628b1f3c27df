/*
 * Spends one Healing Totem charge as soon as processing begins, then moves the giant to the target
 * patch and does nothing more.
 */
using System.Runtime.InteropServices;
using System.Collections;

namespace Reus.Model.Giants.States
{
	[Guid("544F614B-3C89-4198-97FB-70DC1ABA4AC6")]
	internal class HealingTotemState : CoroutineState
	{
		private readonly Reus.Settings.Model.Ability ability;
		private readonly Patch patch;

		public HealingTotemState(Reus.Settings.Model.Ability ability, Patch patch)
		{
			this.ability = ability;
			this.patch = patch;
		}

		public override string Name
		{
			get { return "Healing Totem"; }
		}

		public override IEnumerator OnProcess(Giant giant)
		{
			giant.Abilities[ability].NumCharges--;
			yield return new MoveState(patch);
		}
	}
}
