/*
 * Keeps one child representation for each animal source of the planet, in step with the planet's
 * observable source collection, and maps each source to its representation. On load it subscribes
 * to collection changes and then adds the sources already present. A reset destroys all children
 * and clears the map. Other changes add the new items and remove the old ones.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using QuaviBex.Extensions;
using QuaviBex.Game;
using Reus.View.Common;
using Reus.Model;
using Reus.Model.Animals;

namespace Reus.View.Nature.Animals
{
    public class AnimalsRepresentation : GameObject, IAssetRepresentationMap<AnimalSourceAsset>
    {
        public AnimalsRepresentation()
        {
            this.Name = "Planet.AnimalsRepresentation";
        }

        private Planet planet;
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each source can be added only once.
        /// </summary>
        private readonly Dictionary<AnimalSourceAsset, AnimalSourceRepresentation> sources =
            new Dictionary<AnimalSourceAsset, AnimalSourceRepresentation>();

        protected override void OnLoad()
        {
            base.OnLoad();
            this.planet = this.Environment.Services.GetService<Planet>();
            this.planet.Animals.Sources.CollectionChanged += this.OnSourcesChanged;
            this.planet.Animals.Sources.Foreach(this.AddAnimalSource);
        }

        private void OnSourcesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A reset carries no old items, so every child is destroyed at once.
                this.Children.Foreach(c => c.Destroy());
                this.sources.Clear();
                return;
            }

            if (e.NewItems != null)
                e.NewItems.OfType<AnimalSourceAsset>().Foreach(this.AddAnimalSource);
            // New items are added before old ones are removed, so a Replace first builds the new
            // representation and then destroys the old one.
            if (e.OldItems != null)
                e.OldItems.OfType<AnimalSourceAsset>().Foreach(this.RemoveAnimalSource);
        }

        private void AddAnimalSource(AnimalSourceAsset source)
        {
            var sourceRep = new AnimalSourceRepresentation(source);
            this.Children.Add(sourceRep);
            this.sources.Add(source, sourceRep);
        }

        private void RemoveAnimalSource(AnimalSourceAsset source)
        {
            // A source with no representation throws KeyNotFoundException here.
            var repr = sources[source];
            repr.Destroy();
            sources.Remove(source);
        }

        public GameObject GetRepresentationOf(AnimalSourceAsset model)
        {
            // Throws KeyNotFoundException for a source that was never added.
            return this.sources[model];
        }
    }
}
