/*
 * Pairs a patch type with a float value and orders pairs by that value, largest first, so sorting
 * puts the highest value at the front.
 */
using System;
using Reus.Settings.Model;

namespace Reus.View.ColorGrading
{
    struct PatchHistogramPair : IComparable<PatchHistogramPair>
    {
        public PatchType Key {get; set;}
        public float Val {get; set;}

        public int CompareTo(PatchHistogramPair other)
        {
            if (Val > other.Val)
                return -1;
            else if (Val == other.Val)
                return 0;

            return 1;
        }
    }
}
