using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Reus.Model.AssetRules
{
    /// <summary>
    /// The handles of one rule set bound to a patch. Its provided bonus is the sum of its handles'
    /// bonuses, and it is active while that sum holds any bonus.
    /// </summary>
    public class RuleHandleSet : IProvidedBonusSet
    {
        private readonly IAssetRuleHandle[] handles;
        private bool isActive;

        public RuleHandleSet(IRuleSet set, Patch patch)
        {
            Set = set;
            handles = set.Rules.Select(r => r.CreateHandle(patch)).ToArray();
            foreach (var handle in handles)
            {
                handle.ProvidedBonuses.Changed += OnHandleBonusChanged;
            }
            isActive = this.Any();
        }

        public IRuleSet Set { get; private set; }

        public IProvidedBonusSet ProvidedBonusSet
        {
            get { return this; }
        }

        public bool IsActive
        {
            get { return isActive; }
        }

        public event EventHandler ActiveChanged;

        public event EventHandler Changed;

        public float this[BonusProperty property]
        {
            get { return handles.Sum(h => h.ProvidedBonuses[property]); }
        }

        /// <summary>
        /// Only properties with a bonus are listed.
        /// </summary>
        public IEnumerator<KeyValuePair<BonusProperty, float>> GetEnumerator()
        {
            return ((BonusProperty[])Enum.GetValues(typeof(BonusProperty)))
                .Select(p => new KeyValuePair<BonusProperty, float>(p, this[p]))
                .Where(kvp => Math.Abs(kvp.Value) > 0.001f)
                .GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Destroying the handles takes back every bonus they gave; listeners see the set turn
        /// inactive before it stops following the handles.
        /// </summary>
        public void Destroy()
        {
            foreach (var handle in handles)
            {
                handle.Destroy();
            }
            foreach (var handle in handles)
            {
                handle.ProvidedBonuses.Changed -= OnHandleBonusChanged;
            }
        }

        private void OnHandleBonusChanged(object sender, EventArgs e)
        {
            var changed = Changed;
            if (changed != null) changed(this, EventArgs.Empty);

            if (isActive != (isActive = this.Any()))
            {
                var activeChanged = ActiveChanged;
                if (activeChanged != null) activeChanged(this, EventArgs.Empty);
            }
        }
    }
}
