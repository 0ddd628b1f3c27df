/*
 * Models the planet surface as a ring of patches in which any index wraps around, so neighbours,
 * ranges and radial sweeps cross the seam without special cases. Patches link to their neighbours
 * at construction. Fractional positions map onto patches by flooring position times Count, and
 * angles are taken at each patch's centre.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Reus.IO;
using Reus.Settings.Model;

namespace Reus.Model
{
	public class Surface : IEnumerable<Patch>, ISerializable, IDeserializeInto
	{
		private readonly Patch[] patches;
		private readonly Planet planet;

		public Planet Planet { get { return planet; } }
		public Parameters Parameters { get { return planet.Parameters; } }
		public int Count { get { return patches.Length; } }

		public Patch this[int index] { get { return patches[ValidatePatchIndex(index)]; } }

		/// <summary>
		/// No wrapping is applied, so an index outside 0..Count-1 throws.
		/// </summary>
		public Patch GetPatchUnsafe(int index)
		{
			return patches[index];
		}

		public Patch GetPatchFromRelativeIndex(float relativeIndex)
		{
			return this[(int)Math.Floor(relativeIndex * Count)];
		}

		public Surface(int patchCount, Planet planet)
		{
			this.planet = planet;
			patches = new Patch[patchCount];

			for(var i = 0; i < patches.Length; i++)
				patches[i] = new Patch(this, i);

			// Linking runs in a second loop because the wrapped indexer needs every patch to exist
			// first. The last patch's Next is patch 0, and patch 0's Previous is the last patch.
			for(var i = 0; i < patches.Length; i++)
			{
				patches[i].Next = this[i + 1];
				patches[i].Previous = this[i - 1];
			}
		}

		public Token Serialize()
		{
			return new TokenList(patches);
		}

		public void Deserialize(Token token)
		{
			for(var i = 0; i < patches.Length; i++)
				patches[i].Deserialize(token[i]);
		}

		public float GetPositionInRad(int patchIndex)
		{
			// Returns the patch's centre angle; with Count 8, index 0 gives 0.5/8·2π = π/8.
			return (patchIndex + 0.5f) / Count * ((float)Math.PI * 2f);
		}

		public float GetPositionInRad(Patch patch)
		{
			// Linear reference search. First throws InvalidOperationException if the patch is not
			// on this surface.
			var relativeIndex = this.First(p => patch == p).Index;
			return GetPositionInRad(relativeIndex);
		}

		/// <summary>
		/// With a length of 10, -3 becomes 7, -10 becomes 0 and 12 becomes 2. A zero-length surface
		/// throws DivideByZeroException here.
		/// </summary>
		private int ValidatePatchIndex(int index)
		{
			if(index < 0)
				return (patches.Length - ((-index % patches.Length))) % patches.Length;

			return index % patches.Length;
		}

		public IEnumerator<Patch> GetEnumerator()
		{
			return ((IEnumerable<Patch>)patches).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public IEnumerable<Patch> GetRange(float position, int range)
		{
			var relativeIndex = (int)Math.Floor(position * Count);

			return GetRange(relativeIndex, range);
		}

		/// <summary>
		/// Yields 2·range+1 consecutive patches centred on patchIdx. Patches repeat if that count
		/// exceeds Count.
		/// </summary>
		public IEnumerable<Patch> GetRange(int patchIdx, int range)
		{
			return Enumerable.Range(patchIdx - range, range + range + 1).Select(idx => this[idx]);
		}

		public IEnumerable<Patch> GetRange(Patch patch, int range)
		{
			return GetRange(patch.Index, range);
		}

		/// <summary>
		/// The order is centre, then +1, -1, +2, -2 and so on, which differs from GetRange's
		/// left-to-right order.
		/// </summary>
		public IEnumerable<Patch> GetRadialRange(int patchIdx, int range)
		{
			yield return this[patchIdx];

			for(var i = 1; i <= range; i++)
			{
				yield return this[patchIdx + i];
				yield return this[patchIdx - i];
			}
		}

		public IEnumerable<Patch> GetRadialRange(Patch patch, int range)
		{
			return GetRadialRange(patch.Index, range);
		}

		public IEnumerable<Patch> GetRadialRange(float position, int range)
		{
			var relativeIndex = (int)Math.Floor(position * Count);

			return GetRadialRange(relativeIndex, range);
		}

		public Patch GetPatchAt(float position)
		{
			return this[(int)Math.Floor(position * Count)];
		}
	}
}
