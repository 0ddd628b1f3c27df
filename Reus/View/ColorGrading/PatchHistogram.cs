/*
 * Keeps one value per patch type, used as that type's share of the visible patches. Initialize
 * counts a range of patches, Normalize turns the counts into fractions that sum to 1, and AppendFD
 * eases one histogram toward another. Sort and Subset then pick the leading entries for blending.
 */
namespace Reus.View.ColorGrading
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Microsoft.Xna.Framework;
	using Model;
	using Reus.Settings.Model;

	internal class PatchHistogram
	{
		public PatchHistogramPair[] Histogram { get; private set; }

		public int Length
		{
			get
			{
				return this.Histogram.Length;
			}
		}

		public PatchHistogramPair this[int i]
		{
			get
			{
				return this.Histogram[i];
			}

			set
			{
				this.Histogram[i] = value;
			}
		}

		private PatchHistogram(PatchHistogramPair[] values)
		{
			this.Histogram = values;
		}

		public PatchHistogram()
		{
			this.Histogram = new PatchHistogramPair[(int)PatchType.Mountain + 1];
			// Entry i gets the key (PatchType)i, so indexing by a type's integer value finds the
			// matching pair.
			this.Histogram = this.Histogram.Select((pair, i) => new PatchHistogramPair { Key = (PatchType)i, Val = 0.0F }).ToArray();
		}

		public void Initialize(Patch[] inRange)
		{
			foreach (Patch patch in inRange)
			{
				this.Histogram[(int)patch.Type].Val += 1.0F;
			}
		}

		public void Normalize()
		{
			float max = this.Histogram.Sum(pair => pair.Val);

			// An all-zero histogram, such as one built from an empty range, is left unchanged
			// instead of being divided by zero.
			if (max > 0.0f)
			{
				for (int i = 0; i < this.Histogram.Length; ++i)
				{
					this.Histogram[i].Val /= max;
				}
			}
		}

		public void Sort()
		{
			// The order comes from PatchHistogramPair's own comparison.
			Array.Sort(this.Histogram);
		}

		public void Append(PatchHistogram other, Vector2 weighting)
		{
			// The weighting vector is scaled to unit length, not to a sum of 1: (1, 1) weighs each
			// side by about 0.707.
			weighting.Normalize();
			// Join keeps only the keys present in both histograms, in this histogram's order.
			this.Histogram = this.Histogram.Join(
				other.Histogram,
				pair => pair.Key,
				pair => pair.Key,
				(p1, p2) => new PatchHistogramPair
								{
									Key = p1.Key,
									Val = (weighting.X * p1.Val) + (weighting.Y * p2.Val)
								}).ToArray();
		}

		/// <summary>
		/// Fake dynamics.
		/// </summary>
		public void AppendFD(PatchHistogram other, float weighting)
		{
			// Each value moves the weighting fraction toward the other histogram's value and stops
			// there: 0.2 moving toward 0.8 with a weighting of 0.02 gives 0.212.
			this.Histogram = this.Histogram.Join(
				other.Histogram,
				pair => pair.Key,
				pair => pair.Key,
				
				(p1, p2) => new PatchHistogramPair
								{
									Key = p1.Key,
									Val = p1.Val > p2.Val ? Math.Max(p1.Val + (weighting * (p2.Val - p1.Val)), p2.Val) : 
															Math.Min(p1.Val + (weighting * (p2.Val - p1.Val)), p2.Val)
								}).ToArray();
		}

		public PatchHistogram Subset(int maxAmount, Func<PatchHistogramPair, bool> predicate = null)
		{
			// At most maxAmount entries are taken from the front, and only those are then
			// filtered.
			IEnumerable<PatchHistogramPair> enumerable = this.Histogram.Take(maxAmount);

			if (predicate != null)
			{
				enumerable = enumerable.Where(predicate).Select(pair => new PatchHistogramPair { Key = pair.Key, Val = pair.Val });
			}

			return new PatchHistogram(enumerable.ToArray());
		}
	}
}
