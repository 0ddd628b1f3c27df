/*
 * Combines child handles by taking the largest of their match counts and recomputes it whenever
 * any child reports a change. MatchCountChanged fires only when that maximum actually changes.
 * Destroy unhooks and destroys every child, so this handle owns its children.
 */
using System;
using System.Linq;

namespace Reus.Model.AssetRules.Foreach {
    internal class OrForeachExpressionHandle : IForeachExpressionHandle {
        private readonly IForeachExpressionHandle[] handles;
        private int matchCount;

        public event EventHandler MatchCountChanged;

        private void OnMatchCountChanged(EventArgs e) {
            EventHandler handler = MatchCountChanged;
            if (handler != null) handler(this, e);
        }

        public int MatchCount {
            get { return matchCount; }
            set {
                if(matchCount == value) {
                    return;
                }
                matchCount = value;
                OnMatchCountChanged(EventArgs.Empty);
            }
        }

        public OrForeachExpressionHandle(IForeachExpressionHandle[] handles) {
            this.handles = handles;
            foreach (IForeachExpressionHandle handle in handles)
                handle.MatchCountChanged += OnHandleMatchCountChanged;
            // Computed after subscribing; if the maximum is 0, no event is raised since matchCount
            // already starts at 0.
            MatchCount = CalculateMatchCount();
        }

        private void OnHandleMatchCountChanged(object sender, EventArgs e) {
            MatchCount = CalculateMatchCount();
        }

        private int CalculateMatchCount() {
            // For children at 2 and 3 the result is 3; Max throws on an empty array, so at least
            // one child expression is required.
            return handles.Max(h => h.MatchCount);
        }

        public void Destroy() {
            foreach(IForeachExpressionHandle handle in handles) {
                handle.MatchCountChanged -= OnHandleMatchCountChanged;
                handle.Destroy();
            }
        }
    }
}
