using Reus.Model.Giants.Abilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Ability = Reus.Settings.Model.Ability;

namespace Reus.Model.Giants
{
    /// <summary>
    /// A giant's abilities, holding at most one GiantAbility per Ability value and also reachable
    /// by slot.
    /// </summary>
    public class GiantAbilityCollection : INotifyCollectionChanged, IEnumerable<GiantAbility>, ICollection<Ability>
    {
        private readonly ObservableCollection<GiantAbility> abilities;
        private readonly Giant giant;
        private readonly Reus.Settings.Model.Giants.GiantAbilityParameters parameters;

        public GiantAbilityCollection(Giant giant)
        {
            parameters = ModelSettings.Instance.GiantAbilityParams;
            this.giant = giant;
            abilities = new ObservableCollection<GiantAbility>();
        }

        #region Implementation of INotifyCollectionChanged

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            // Subscribers attach straight to the inner ObservableCollection, so sender in the
            // event is that collection.
            add { abilities.CollectionChanged += value; }
            remove { abilities.CollectionChanged -= value; }
        }

        IEnumerator<Ability> IEnumerable<Ability>.GetEnumerator()
        {
            return abilities.Select(ability => ability.Ability).GetEnumerator();
        }

        public IEnumerator<GiantAbility> GetEnumerator()
        {
            return abilities.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        /// <summary>
        /// The explicit ICollection Add passes on to the public Add, so a duplicate throws here as
        /// well.
        /// </summary>
        void ICollection<Ability>.Add(Ability item)
        {
            Add(item);
        }

        /// <summary>
        /// Removes all items from the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        public void Clear()
        {
            abilities.Clear();
        }

        /// <summary>
        /// Determines whether the <see cref="T:System.Collections.Generic.ICollection`1"/> contains a specific value.
        /// </summary>
        /// <returns>
        /// true if <paramref name="item"/> is found in the <see cref="T:System.Collections.Generic.ICollection`1"/>; otherwise, false.
        /// </returns>
        /// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
        public bool Contains(Ability item)
        {
            return abilities.Any(a => a.Ability == item);
        }

        /// <summary>
        /// Copies to.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="arrayIndex">Index of the array.</param>
        public void CopyTo(Ability[] array, int arrayIndex)
        {
            // No bounds check: the array needs Count free places from arrayIndex, otherwise
            // IndexOutOfRangeException.
            foreach (GiantAbility ability in abilities)
                array[arrayIndex++] = ability.Ability;
        }

        /// <summary>
        /// Removes the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public bool Remove(Ability item)
        {
            var ability = abilities.FirstOrDefault(g => g.Ability == item);
            if (ability == null)
                return false;

            return abilities.Remove(ability);
        }

        /// <summary>
        /// Gets the number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </summary>
        /// <returns>
        /// The number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"/>.
        /// </returns>
        public int Count
        {
            get { return abilities.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.
        /// </summary>
        /// <returns>
        /// true if the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only; otherwise, false.
        /// </returns>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Adds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public GiantAbility Add(Ability item)
        {
            // Duplicates are refused, which keeps lookups by Ability unambiguous.
            if (Contains(item))
                throw new Exception("The ability '" + item + "' already exists in the collection.");

            var ability = new GiantAbility(giant, item);
            abilities.Add(ability);
            return ability;
        }

        /// <summary>
        /// Attempts to get the giant ability associated with the specified ability.
        /// </summary>
        /// <param name="ability">The ability.</param>
        /// <param name="giantAbility">The giant ability.</param>
        /// <returns>Whether the giant has the ability or not.</returns>
        public bool TryGetValue(Ability ability, out GiantAbility giantAbility)
        {
            giantAbility = abilities.FirstOrDefault(g => g.Ability == ability);
            return giantAbility != null;
        }

        public GiantAbility this[Ability ability]
        {
            get
            {
                // Ability.None means an empty slot and gives null instead of throwing.
                if (ability == Ability.Void)
                    return null;
                var value = abilities.FirstOrDefault(g => g.Ability == ability);
                if (value != null)
                    return value;

                // Any other ability the giant lacks throws; use TryGetValue when it may be
                // missing.
                throw new KeyNotFoundException("The giant does not have the '" + ability + "' ability.");
            }
        }

        /// <summary>
        /// Maps a slot to the ability set in the giant's settings, so it throws when the giant
        /// lacks that configured ability.
        /// </summary>
        public GiantAbility this[Reus.Settings.Model.AbilitySlot slot]
        {
            get
            {
                switch(slot)
                {
                    case Reus.Settings.Model.AbilitySlot.Signature:
                        return this[giant.Settings.AbilitySignature];
                    case Reus.Settings.Model.AbilitySlot.RedSun:
                        return this[giant.Settings.AbilityRedSun];
                    case Reus.Settings.Model.AbilitySlot.RedMoon:
                        return this[giant.Settings.AbilityRedMoon];
                    case Reus.Settings.Model.AbilitySlot.YellowSun:
                        return this[giant.Settings.AbilityYellowSun];
                    case Reus.Settings.Model.AbilitySlot.YellowMoon:
                        return this[giant.Settings.AbilityYellowMoon];
                    case Reus.Settings.Model.AbilitySlot.BlueSun:
                        return this[giant.Settings.AbilityBlueSun];
                    case Reus.Settings.Model.AbilitySlot.BlueMoon:
                        return this[giant.Settings.AbilityBlueMoon];
                    default:
                        throw new Exception("Unknown slot");
                }
            }
        }
    }
}
