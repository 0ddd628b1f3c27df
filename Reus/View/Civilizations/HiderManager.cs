/*
 * Keeps a list of HiderRep view objects in step with the planet's Hiders collection. The
 * constructor subscribes to the collection's change notifications and then builds one rep for each
 * hider already present. A change event removes the reps for its old items before it adds reps for
 * its new items, so a replace event swaps them. Enumerating the manager yields the current reps in
 * the order they were added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Reus.Model;
using Reus.Model.Civilizations;
using QuaviBex.Extensions;
using QuaviBex.Game;

namespace Reus.View.Civilizations
{
    class HiderManager : IEnumerable<HiderRep>
    {
        private readonly GameEnvironment environment;
        private readonly Planet planet;
        private readonly List<HiderRep> hiders = new List<HiderRep>();

        public HiderManager(Planet planet, GameEnvironment environment)
        {
            this.planet = planet;
            this.environment = environment;
            planet.Hiders.CollectionChanged += OnHiderCollectionChanged;
            planet.Hiders.Foreach(AddHider);
        }

        private void OnHiderCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // OldItems and NewItems are null when an event carries no such items, so a pure add or
            // pure remove takes only one branch.
            if (e.OldItems != null)
            {
                e.OldItems.OfType<Hider>().Foreach(RemoveHider);
            }
            if (e.NewItems != null)
            {
                e.NewItems.OfType<Hider>().Foreach(AddHider);
            }
        }

        private void AddHider(Hider hider)
        {
            // The rep joins the list before Initialize runs with the shared environment.
            var rep = new HiderRep(hider);
            hiders.Add(rep);
            rep.Initialize(environment);
        }

        private void RemoveHider(Hider hider)
        {
            // This finds the first rep whose Model equals the hider, so removing a hider twice, or
            // one never added, throws instead of passing silently.
            var rep = hiders.FirstOrDefault(g => g.Model == hider);
            if (rep == null)
            {
                throw new ArgumentException("Trying to remove a hider that was never added to the view");
            }
            hiders.Remove(rep);
        }

        public IEnumerator<HiderRep> GetEnumerator()
        {
            return hiders.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
