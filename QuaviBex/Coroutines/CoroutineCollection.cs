/*
 * Runs a set of coroutines, one step each per Tick. Starts and stops are queued under locks and
 * applied at the beginning of the next Tick. Each remaining coroutine then advances once, and
 * finished ones are dropped. StopAllCoroutines sets a flag, and the next Tick clears the whole
 * list instead of advancing it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace QuaviBex.Coroutines
{
	public class CoroutineCollection
	{
		readonly List<ICoroutine> coroutines = new List<ICoroutine>();
		readonly List<ICoroutine> coroutinesToAdd = new List<ICoroutine>();
		readonly List<ICoroutine> coroutinesToRemove = new List<ICoroutine>();
		bool shouldClear = false;

		public ICoroutine StartCoroutine(IEnumerator routine, string name = null)
		{
			var coroutine = new Coroutine(routine);
			lock (coroutinesToAdd)
			{
				coroutinesToAdd.Add(coroutine);
			}
			return coroutine;
		}

		public void StopCoroutine(ICoroutine coroutine)
		{
			lock (coroutinesToRemove)
			{
				coroutinesToRemove.Add(coroutine);
			}
		}

		public void StopAllCoroutines()
		{
			shouldClear = true;
		}

		public void Tick()
		{
			lock (coroutinesToAdd)
			{
				coroutinesToAdd.ForEach(c => coroutines.Add(c));
				coroutinesToAdd.Clear();
			}

			lock (coroutinesToRemove)
			{
				coroutinesToRemove.ForEach(c => coroutines.Remove(c));
				coroutinesToRemove.Clear();
			}

			if (shouldClear)
			{
				coroutines.Clear();
				shouldClear = false;
			}
			else
			{
				// Finished coroutines are removed by compaction: kept ones shift down to index
				// keptCoroutines, and the leftover tail is cut in one call, which preserves their
				// order.
				var keptCoroutines = 0;
				for (var i = 0; i < coroutines.Count; ++i)
				{
					var coroutine = coroutines[i];
					coroutine.Tick();
					if (!coroutine.IsDone)
					{
						coroutines[keptCoroutines++] = coroutine;
					}
				}
				if (keptCoroutines != coroutines.Count)
				{
					coroutines.RemoveRange(keptCoroutines, coroutines.Count - keptCoroutines);
				}
			}
		}

		public int Count
		{
			get { return coroutines.Count; }
		}
	}
}
