using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Reus.Model.AssetRules
{
    /// <summary>
    /// Running totals of the bonuses a rule handle has given, per property.
    /// </summary>
    public class ProvidedBonusSet : IProvidedBonusSet
    {
        private readonly float[] totals = new float[BonusSet.NumBonusProperties];

        public event EventHandler Changed;

        public float this[BonusProperty property]
        {
            get { return totals[(int)property]; }
        }

        /// <summary>
        /// Counts what the bonus gives the target; properties the target has no chain for add 0.
        /// </summary>
        public void AddBonusSet(BonusSetInstance bonus, object target)
        {
            Apply(bonus, target, 1);
        }

        public void RemoveBonusSet(BonusSetInstance bonus, object target)
        {
            Apply(bonus, target, -1);
        }

        private void Apply(BonusSetInstance bonus, object target, int sign)
        {
            for (int i = 0; i < totals.Length; i++)
            {
                totals[i] += sign * bonus.GetBonus((BonusProperty)i, target);
            }
            var handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only properties with a bonus are listed.
        /// </summary>
        public IEnumerator<KeyValuePair<BonusProperty, float>> GetEnumerator()
        {
            return Enumerable.Range(0, totals.Length)
                .Where(i => Math.Abs(totals[i]) > 0.001f)
                .Select(i => new KeyValuePair<BonusProperty, float>((BonusProperty)i, totals[i]))
                .GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
