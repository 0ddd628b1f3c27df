/*
 * Holds a planet's civilizations as an observable list and raises added or removed events on every
 * insert or removal, because both are hooked in the InsertItem and RemoveItem overrides.
 * Construction also copies the planet's civilization radius and minimum reach into static fields
 * on Civilization, so the most recently built collection sets them for all civilizations. Saving
 * writes one dictionary per civilization with the object reference and its own data. Loading
 * rebuilds each entry against this planet, adds it, which fires CivilizationAdded, and then
 * registers every civilization's challenges with the planet.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Reus.IO;
using Reus.Model.Civilizations.Challenges;
using Reus.Settings.Model;
using QuaviBex.Extensions;

namespace Reus.Model.Civilizations
{
    public class CivilizationCollection : ObservableCollection<Civilization>,ISerializable,IDeserializeInto
    {
        public Planet Planet { get; private set; }
        public TimeSpan LastRequest { get; set; }
        public Settlers Settlers { get; set; }

        public CivilizationCollection(Planet planet)
        {
            Settlers = new Settlers(planet);
            Planet = planet;
           Civilization.Radius = Planet.Parameters.CivilizationRadius;
           Civilization.MinimumReach = Planet.Parameters.MinimumReach;
        }

        #region Events (CivAdded/CivRemove)
        public event EventHandler<CivilizationEventArgs> CivilizationAdded;
        public event EventHandler<CivilizationEventArgs> CivilizationRemoved;

        public void OnCivilizationRemoved(Civilization c)
        {
            // The civilization is told it was destroyed before any listener hears of the removal.
            c.OnDestroyed(EventArgs.Empty);
            // Copying the delegate into a local means a handler that unsubscribes between the null
            // check and the call can't cause a null invocation.
            EventHandler<CivilizationEventArgs> ev = CivilizationRemoved;
            if (ev != null)
            {
                ev(this, new CivilizationEventArgs(c));
            }
        }

        public void OnCivilizationAdded(Civilization c)
        {
            EventHandler<CivilizationEventArgs> ev = CivilizationAdded;
            if (ev != null)
            {
                ev(this, new CivilizationEventArgs(c));
            }
        }

        protected override void InsertItem(int index, Civilization item)
        {
            base.InsertItem(index, item);
            OnCivilizationAdded(item);
        }

        protected override void RemoveItem(int index)
        {
            // Read before the base removal, since afterwards the index points at the next item or
            // past the end.
            var civ = this[index];
            base.RemoveItem(index);
            OnCivilizationRemoved(civ);
        }
        #endregion

        public Token Serialize()
        {
            var list = new TokenList();

            foreach (var c in Items)
            {
                var token = new TokenDictionary();
                token.Add("Civilization",c);
                token.Add("CivilizationData", c.Serialize());
                list.Add(token);
            }

            return list;
        }
        public void Deserialize(Token token)
        {
            var list = token as TokenList;
            if (list != null)
            {
                foreach (var t in list.Cast<TokenDictionary>())
                {
                    // The Civilization entry is resolved as an object, then filled from the
                    // separate CivilizationData entry.
                    var civ = t.GetValue<Civilization> ("Civilization");
                    civ.Deserialize (t ["CivilizationData"], Planet);
                    this.Add(civ);
                }
            }

            // Iterates every civilization now in the collection, so it runs even when the token
            // was not a list.
            this.SelectMany(c => c.Challenges).ToList().Foreach(cc =>
                {
                    Planet.Challenges.Add(cc);
                }
            );

        }

    }
}
