/*
 * Plays the AWAKEN animation to its end while the state cannot be overridden, then allows
 * overriding again and starts Idle.
 */
using System.Runtime.InteropServices;
using System.Collections;

namespace Reus.Model.Giants.States
{
	[Guid("0F17D093-09C8-41CC-9819-AAC688E076B5")]
	internal class AwakeState : CoroutineState
	{
		public override string Name
		{
			get { return "Awake"; }
		}

		public override IEnumerator OnProcess(Giant giant)
		{
			IsOverridable = false;
			var context = giant.Animation.Play("AWAKEN", 0f);
			yield return context.WaitForEnd();
			IsOverridable = true;
			giant.Animation.Play("Idle", 0f);
		}
	}
}
