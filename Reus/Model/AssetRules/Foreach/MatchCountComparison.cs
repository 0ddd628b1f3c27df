/*
 * Turns a value and a reference into a match count. Comparisons give 1 or 0, while Foreach gives
 * how many whole references fit into the value, never below 0.
 */
using System;

namespace Reus.Model.AssetRules.Foreach {
    public static class MatchCountComparison {
        public static int GetMatchCount(float value, float reference,
            Comparison comparisionType) {
            switch(comparisionType) {
                case Comparison.GreaterEqual:
                    return value >= reference ? 1 : 0;
                case Comparison.Greater:
                    return value > reference ? 1 : 0;
                case Comparison.Less:
                    return value < reference ? 1 : 0;
                case Comparison.LessEqual:
                    return value <= reference ? 1 : 0;
                case Comparison.Foreach:
                    // For value 7 and reference 2 this is floor(3.5) = 3; a negative quotient such
                    // as -1.5 floors to -2 and is clamped to 0.
                    return (int) Math.Max(0, Math.Floor(value / reference));
                default:
                    throw new ArgumentOutOfRangeException("comparisionType");
            }
        }

        public enum Comparison {
            GreaterEqual, Greater, Less, LessEqual, Foreach
        }
    }
}
