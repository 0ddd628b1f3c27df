/*
 * Turns per-patch stat values over a range into a match count. The constructor copies the range
 * into an array, creates one StatExpressionHandle per patch and listens to each one. Any value
 * change recomputes the Sum or Max of all handles' Value and passes it, with the reference and
 * comparison, to MatchCountComparison.GetMatchCount. MatchCountChanged fires only when the
 * resulting count differs, and Destroy disposes the per-patch handles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Reus.Model.AssetRules.Foreach.Matches;

namespace Reus.Model.AssetRules.Foreach
{
    class TotalForeachExpressionHandle : IForeachExpressionHandle
    {
        private readonly MatchCountComparison.Comparison comparision;
        private readonly float reference;
        private readonly TotalOperation operation;
        private readonly StatExpressionHandle[] stats;

        public event EventHandler MatchCountChanged;
        public int MatchCount { get; private set; }

        public TotalForeachExpressionHandle(ReadStatType stat, MatchCountComparison.Comparison comparision, float reference, TotalOperation operation, IEnumerable<Patch> range, bool includeChallengeValues, IPatchMatcher patchMatcher)
        {
            this.comparision = comparision;
            this.reference = reference;
            this.operation = operation;
            // The range is enumerated once, so patches added to it later are not tracked.
            var pathes = range.ToArray();
            this.stats = new StatExpressionHandle[pathes.Length];

            for (int i = 0; i < this.stats.Length; i++)
            {
                this.stats[i] = new StatExpressionHandle(pathes[i], stat, includeChallengeValues, patchMatcher);
                this.stats[i].ValueChanged += this.OnValueChanged;
            }

            // Set directly, so no event is raised for the initial count.
            this.MatchCount = this.CalculateMatchCount();
        }

        /// <summary>
        /// A change in any one patch triggers a full recomputation across all handles.
        /// </summary>
        private void OnValueChanged(object sender, EventArgs e)
        {
            var newMatchCount = this.CalculateMatchCount();

            if (this.MatchCount != newMatchCount)
            {
                this.MatchCount = newMatchCount;
                this.OnMatchCountChanged(EventArgs.Empty);
            }
        }

        private float CalculateValue()
        {
            switch (this.operation)
            {
                case TotalOperation.Sum:
                    // Patches whose matcher does not match read 0 through Value, so they add
                    // nothing to the total.
                    return this.stats.Sum(s => s.Value);

                case TotalOperation.Max:
                    // An empty range gives 0, as with Sum.
                    return this.stats.Length == 0 ? 0 : this.stats.Max(s => s.Value);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private int CalculateMatchCount()
        {
            var value = this.CalculateValue();
            return MatchCountComparison.GetMatchCount(value, this.reference, this.comparision);
        }

        private void OnMatchCountChanged(EventArgs e)
        {
            var handler = this.MatchCountChanged;
            if (handler != null) handler(this, e);
        }

        public void Destroy()
        {
            foreach (var stat in this.stats)
            {
                stat.Dispose();
            }
        }
    }
}
