/*
 * Mirrors the planet's boulder collection as child BoulderRepresentation objects. OnLoad gets the
 * Planet service, adds a child for each boulder already present, then subscribes to
 * CollectionChanged so later additions create children and removals destroy them. Enumerating
 * yields the children that are BoulderRepresentation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Reus.Model;
using QuaviBex;
using QuaviBex.Extensions;
using QuaviBex.Game;

namespace Reus.View
{
    internal class BoulderCollectionRepresentation : GameObject, IEnumerable<BoulderRepresentation>
    {
        private Planet planet;
        
        protected override void OnLoad()
        {
            base.OnLoad();
            planet = Environment.Services.GetService<Planet>();
            // Existing boulders are added before subscribing, so the handler only sees changes
            // made after this point.
            planet.Boulders.Foreach(b => AddBoulder(b, false));
            planet.Boulders.CollectionChanged += OnBoulderCollectionChanged;
        }

        private void OnBoulderCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Replace event fills both lists, so the new boulder gains a representation and the
            // old one loses its own; OfType skips items that are not Boulder.
            if (e.NewItems != null)
                e.NewItems.OfType<Boulder>().Foreach(b => AddBoulder(b, true));
            if (e.OldItems != null)
                e.OldItems.OfType<Boulder>().Foreach(RemoveBoulder);
        }

        private void AddBoulder(Boulder boulder, bool animate)
        {
            Children.Add(new BoulderRepresentation(boulder));
        }

        private void RemoveBoulder(Boulder boulder)
        {
            // First throws InvalidOperationException if no child's Model matches, for example on a
            // removal of a boulder never added.
            var b = Children.OfType<BoulderRepresentation>().First(obj => obj.Model == boulder);
            Children.Remove(b);
            b.Destroy();
        }

        #region IEnumerable<BoulderRepresentation> Members

        public IEnumerator<BoulderRepresentation> GetEnumerator()
        {
            return Children.OfType<BoulderRepresentation>().GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
