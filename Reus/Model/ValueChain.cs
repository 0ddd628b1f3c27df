/*
 * Computes a float by passing an initial value through a list of modifiers kept sorted by
 * priority, and caches the running result at every priority level. Adding, removing or clearing
 * modifiers, setting InitialValue and any modifier's Changed event all lead to Recalculate.
 * Recalculate raises PropertyChanged only when some cached level moved by more than 0.0001. Calls
 * made between BeginUpdate and EndUpdate only mark a pending change, which EndUpdate then applies
 * with a single recalculation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace Reus.Model
{
    [DebuggerDisplay("Value = {Value}, Count = {Count}")]
    public class ValueChain : ICollection<IValueChainModifier>, INotifyPropertyChanged
    {
        private float initialValue;
        /// <summary>
        /// One slot per integer priority level; slot p holds the result after every modifier whose
        /// priority is at most p.
        /// </summary>
        private float[] values;
        /// <summary>
        /// Largest enum integer plus one, so the last slot, which Value reads, sits past every
        /// modifier's level.
        /// </summary>
        private static readonly int numValues =
            Enum.GetValues(typeof (ValueChainModifierPriority))
                .Cast<int>()
                .Max()
            + 1;

        private bool inUpdate;
        private bool hasChange;
        public bool IsInUpdate => inUpdate;

        /// <summary>
        /// One shared instance with an empty property name, which tells listeners that every
        /// property may have changed.
        /// </summary>
        private readonly PropertyChangedEventArgs eventArgs =
            new PropertyChangedEventArgs(string.Empty);

        private readonly List<IValueChainModifier> modifiers =
            new List<IValueChainModifier>();

        private readonly IComparer<IValueChainModifier> comparer =
            new ValueChainModifierComparer();

        public ValueChain(float initialValue = 0)
        {
            this.initialValue = initialValue;
            values = new float[numValues];
            Recalculate();
        }

        private void OnModifierChanged(object sender, EventArgs e)
        {
            Recalculate();
        }

        public IEnumerator<IValueChainModifier> GetEnumerator()
        {
            return modifiers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(IValueChainModifier item)
        {
            // Subscribing here is undone in Remove and Clear, so a modifier that has been taken
            // out no longer triggers recalculation.
            item.Changed += OnModifierChanged;

            modifiers.Add(item);
            // Recalculate assumes priority order, so the list is re-sorted after every add.
            modifiers.Sort(comparer);

            Recalculate();
        }

        public void Clear()
        {
            foreach (IValueChainModifier modifier in modifiers)
            {
                modifier.Changed -= OnModifierChanged;
            }

            modifiers.Clear();
            Recalculate();
        }

        public bool Contains(IValueChainModifier item)
        {
            return modifiers.Contains(item);
        }

        public void CopyTo(IValueChainModifier[] array, int arrayIndex)
        {
            modifiers
                .OfType<IValueChainModifier>()
                .ToArray()
                .CopyTo(array, arrayIndex);
        }

        public bool Remove(IValueChainModifier item)
        {
            if (modifiers.Remove(item))
            {
                item.Changed -= OnModifierChanged;
                Recalculate();
                return true;
            }
            return false;
        }

        public int Count => modifiers.Count;

        public bool IsReadOnly => false;

        public float Value => values[numValues - 1];

        public float GetValueAfter(ValueChainModifierPriority priority)
        {
            return values[(int)priority];
        }

        public float InitialValue
        {
            get { return initialValue; }
            set
            {
                initialValue = value;
                Recalculate();
            }
        }

        public void Recalculate()
        {
            // Inside BeginUpdate/EndUpdate the work is deferred and EndUpdate runs it once.
            if (inUpdate)
            {
                hasChange = true;
                return;
            }

            var change = false;
            float modValue = initialValue,
                prevValue = modValue;
            var currentPriority = ValueChainModifierPriority.Initial;

            for (var i = 0; i < modifiers.Count; i++)
            {
                IValueChainModifier item = modifiers[i];
                modValue = item.Modify(modValue);
                // Fill the levels below this item's priority with the value reached before this
                // item. With initial 10, +5 at level 1 and ×2 at level 3, levels from Initial up
                // to 0 hold 10, levels 1–2 hold 15 and level 3 holds 30.
                while (currentPriority < item.Priority)
                {
                    int ind = (int)currentPriority++;
                    // A slot within tolerance keeps its old value and raises no event, so tiny
                    // float drift stays quiet.
                    if (Math.Abs(values[ind] - prevValue) <= 0.0001f)
                        continue;
                    values[ind] = prevValue;
                    change = true;
                }
                prevValue = modValue;
            }

            // Fill the item's own level and every higher level with the final result; with no
            // modifiers, every slot from Initial onward gets initialValue.
            for (; currentPriority < (ValueChainModifierPriority)numValues; )
            {
                int ind = (int)currentPriority++;
                if (Math.Abs(values[ind] - prevValue) <= 0.0001f)
                    continue;
                values[ind] = prevValue;
                change = true;
            }

            if (change)
            {
                OnPropertyChanged();
            }

            hasChange = false;
        }

        /// <summary>
        /// Reads Value, so converting a null chain throws NullReferenceException.
        /// </summary>
        public static implicit operator float(ValueChain valueChain)
        {
            return valueChain.Value;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged()
        {
            // A local copy keeps a handler that unsubscribes between the null check and the call
            // from causing a null invocation.
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
                propertyChanged(this, eventArgs);
            hasChange = false;
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        public void BeginUpdate()
        {
            // Updates cannot nest, and a second BeginUpdate throws.
            if (inUpdate)
                throw new Exception("The ValueChain is already undergoing an update.");
            inUpdate = true;
        }

        public void EndUpdate()
        {
            if (!inUpdate)
                throw new Exception("Cannot end update cause no update was started.");

            // The flag is cleared first, because otherwise Recalculate would only set hasChange
            // again.
            inUpdate = false;
            if (hasChange)
                Recalculate();
        }

        private class ValueChainModifierComparer : IComparer<IValueChainModifier>
        {
            public int Compare(IValueChainModifier x, IValueChainModifier y)
            {
                // Boxing to Enum compares the priorities by their underlying values.
                return ((Enum)x.Priority).CompareTo(y.Priority);
            }
        }
    }
}
