/*
 * Combines child handles by summing their match counts and re-sums whenever any child reports a
 * change. MatchCountChanged fires only when the total actually differs from the stored value.
 * Destroy unhooks and destroys every child, so this handle owns its children.
 */
using System;
using System.Linq;

namespace Reus.Model.AssetRules.Foreach {
    internal class AndForeachExpressionHandle : IForeachExpressionHandle {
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

        public AndForeachExpressionHandle(IForeachExpressionHandle[] handles) {
            this.handles = handles;
            foreach(IForeachExpressionHandle handle in handles)
                handle.MatchCountChanged += OnHandleMatchCountChanged;
            // Subscribing first and summing last means the initial count reflects each child;
            // since matchCount starts at 0, a zero initial total raises no event.
            MatchCount = CalculateMatchCount();
        }

        private void OnHandleMatchCountChanged(object sender, EventArgs e) {
            MatchCount = CalculateMatchCount();
        }

        private int CalculateMatchCount() {
            // For children at 2 and 3 the total is 5; with no children Sum gives 0.
            return handles.Sum(h => h.MatchCount);
        }

        public void Destroy() {
            foreach(IForeachExpressionHandle handle in handles) {
                handle.MatchCountChanged -= OnHandleMatchCountChanged;
                handle.Destroy();
            }
        }
    }
}
