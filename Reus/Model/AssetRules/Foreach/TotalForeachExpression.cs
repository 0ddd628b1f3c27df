/*
 * Content-loaded definition of a total-over-range condition: which stat to read, how to total it,
 * and what comparison and reference to test the total against. CreateHandle builds a live
 * TotalForeachExpressionHandle for a given range of patches.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Reus.Model.AssetRules.Foreach.Matches;

namespace Reus.Model.AssetRules.Foreach
{
    public class TotalForeachExpression : IForeachExpression
    {
        [ContentSerializer]
        public ReadStatType Stat { get; private set; }

        [ContentSerializer]
        public TotalOperation Operation { get; private set; }

        [ContentSerializer]
        public MatchCountComparison.Comparison Comparison { get; private set; }

        [ContentSerializer(Optional = true)]
        public bool IncludeChallengeValues { get; private set; }

        [ContentSerializer]
        public float Reference { get; private set; }

        [ContentSerializer(Optional = true)]
        public IPatchMatcher Matcher { get; private set; }

        public IForeachExpressionHandle CreateHandle(IEnumerable<Patch> range)
        {
            // Falls back to a new AlwayPatchMatcher when no Matcher was loaded; a missing
            // IncludeChallengeValues stays false.
            return new TotalForeachExpressionHandle(this.Stat, this.Comparison, this.Reference, this.Operation, range, this.IncludeChallengeValues, this.Matcher ?? new AlwayPatchMatcher());
        }
    }
}
