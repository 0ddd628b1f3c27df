/*
 * Totals the match counts of per-patch child handles, so the result is how many patches satisfy
 * the inner expression when each child yields 0 or 1. Any child change triggers a re-sum. The
 * event fires only on a real change. Destroy unhooks and destroys all children.
 */
using System;
using System.Linq;

namespace Reus.Model.AssetRules.Foreach {
    internal class ForeachForeachExpressionHandle : IForeachExpressionHandle {
        private readonly IForeachExpressionHandle[] handles;

        public event EventHandler MatchCountChanged;

        private int matchCount;

        public int MatchCount {
            get { return matchCount; }
            // The setter is private; only a recalculation from the children changes the count, and
            // an unchanged value raises nothing.
            private set {
                if(matchCount == value) {
                    return;
                }
                matchCount = value;
                OnMatchCountChanged(EventArgs.Empty);
            }
        }

        public ForeachForeachExpressionHandle(IForeachExpressionHandle[] handles) {
            this.handles = handles;
            foreach (IForeachExpressionHandle handle in handles)
                handle.MatchCountChanged += OnHandleMatchCountChanged;
            // Computed after subscribing, so the count starts from the children's current values.
            MatchCount = CalculateMatchCount();
        }

        private int CalculateMatchCount() {
            // With four patches where the inner expression matches on three, this yields 3; an
            // empty range gives 0.
            return handles.Sum(h => h.MatchCount);
        }

        public void Destroy() {
            foreach (IForeachExpressionHandle handle in handles) {
                handle.MatchCountChanged -= OnHandleMatchCountChanged;
                handle.Destroy();
            }
        }

        private void OnHandleMatchCountChanged(object sender, EventArgs e) {
            MatchCount = CalculateMatchCount();
        }

        private void OnMatchCountChanged(EventArgs e) {
            EventHandler handler = MatchCountChanged;
            if (handler != null) handler(this, e);
        }
    }
}
