/*
 * Coroutines that trigger a named patch event on pairs of patches symmetric about a centre, one
 * pair per step, with a planet-time wait after each step.
 */
using System.Collections;
using QuaviBex.Coroutines;

namespace Reus.Model
{
	public static class TriggerHelper
	{
		public static IEnumerator OutwardsIn(Patch center, int radius, string patchEvent, float timeBetweenTriggers)
		{
			var idx = center.Index;
			// With radius 2, this triggers idx±2, then ±1, then the centre. At i = 0 both calls
			// hit the centre, so it triggers twice.
			for(var i = radius; i >= 0; i--)
			{
				center.Planet.Surface[idx - i].Trigger(patchEvent);
				center.Planet.Surface[idx + i].Trigger(patchEvent);
				yield return new WaitForSeconds(center.Planet, timeBetweenTriggers);
			}
		}

		/// <summary>
		/// Starts at the centre, which triggers twice, and then moves outward.
		/// </summary>
		public static IEnumerator InwardsOut(Patch center, int radius, string patchEvent, float timeBetweenTriggers)
		{
			for(var i = 0; i <= radius; i++)
			{
				center.Planet.Surface[center.Index - i].Trigger(patchEvent);
				center.Planet.Surface[center.Index + i].Trigger(patchEvent);
				yield return new WaitForSeconds(center.Planet, timeBetweenTriggers);
			}
		}
	}
}
