/*
 * A yield instruction that waits a duration measured in the planet's game time rather than
 * wall-clock time.
 */
using System;
using System.Collections;
using QuaviBex.Coroutines;

namespace Reus.Model
{
	public sealed class WaitForSeconds : IYieldInstruction, IEnumerator
	{
		readonly Planet planet;
		readonly TimeSpan endTime;

		public WaitForSeconds(Planet planet, float duration)
		{
			this.planet = planet;
			// The end time is fixed at construction, so the wait counts from creation, not from
			// the first MoveNext.
			this.endTime = planet.GameTime + TimeSpan.FromSeconds(duration);
		}

		public bool MoveNext()
		{
			// Returns true, meaning keep waiting, while game time is before endTime.
			return planet.GameTime < endTime;
		}

		public void Reset()
		{
			throw new NotSupportedException();
		}

		public object Current { get { return null; } }
	}
}
