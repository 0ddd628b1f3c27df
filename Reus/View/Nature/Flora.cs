/*
 * Keeps one visual representation per flora asset on the planet, plus one decoration per surface
 * patch, in step with the model. On load it builds representations for flora already in the slots,
 * then listens for slot additions to build more. Each representation removes itself from the
 * lookup when it unloads. Unload detaches the slot handlers and destroys the decorations.
 */
using System.Collections.Generic;
using System.Linq;
using Reus.Model;
using Reus.View.Common;
using QuaviBex.Content;
using QuaviBex.Game;
using QuaviBex.Extensions;

namespace Reus.View.Nature
{
    public class Flora : GameComponent, IAssetRepresentationMap<NatureAsset>
    {
        private readonly Planet planet;
        private AssetHandle<RepresentationFactoryDatabase> factories;
        /// <summary>
        /// Maps each asset to its live representation; an entry is added when a representation is
        /// created and removed when that representation unloads.
        /// </summary>
        private readonly Dictionary<NatureAsset, NatureAssetRepresentation> asset2Representation;
        private PatchDecoration[] patchDecorations;

        public Flora(Planet planet)
        {
            this.planet = planet;
            asset2Representation = new Dictionary<NatureAsset, NatureAssetRepresentation>();
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            factories = Owner.Environment.Services.GetService<ReferencedContentManager>().LoadSwapable<RepresentationFactoryDatabase>("Settings/View/Flora");

            // Existing flora is added with no previous asset and isRuntimeAdded false, so
            // runtime-only events such as the destroy event skip their setup.
            planet.Surface.SelectMany(p => p.Slots).OfType<FloraAsset>().Foreach(a => AddFloraAsset(a, null, false));

            foreach (var patch in planet.Surface.Select(p => p.Slots))
            {
                patch.AssetAdded += OnAssetAdded;
            }
            
            patchDecorations = new PatchDecoration[planet.Surface.Count];
            
            for (var i = 0; i < patchDecorations.Count(); i++)
            {
                patchDecorations[i] = new PatchDecoration(planet.Surface[i], Owner.Environment);
            }
        }

        protected override void OnUnload()
        {
            foreach (var patch in planet.Surface.Select(p => p.Slots))
            {
                patch.AssetAdded -= OnAssetAdded;
            }
            
            for (var i = 0; i < patchDecorations.Count(); i++)
            {
                patchDecorations[i].Destroy();
            }
            
            base.OnUnload();
        }

        private void OnAssetAdded(object sender, AssetAddedEventArgs e)
        {
            var asset = e.Asset as FloraAsset;
            if (asset == null) { return; }
            // When a flora asset replaces another in a slot, the replaced asset's representation
            // is looked up and passed to the factory; additions that are not flora are ignored.
            AddFloraAsset(asset, e.PreviousAsset as FloraAsset);
        }

        private NatureAssetRepresentation AddFloraAsset(NatureAsset asset, NatureAsset previousAsset = null, bool isRuntimeAdded = true)
        {
            NatureAssetRepresentation previousActor = null;
            if (previousAsset != null)
            {
                asset2Representation.TryGetValue(previousAsset, out previousActor);
            }

            // The factory is chosen by the definition's VisualName, so several definitions can
            // share one visual style.
            var factory = factories.Asset[asset.Definition.VisualName];

            var natureAssetRepresentation = factory.CreateRepresentation(asset, previousActor, isRuntimeAdded);
            natureAssetRepresentation.Unloaded += OnRepresentationUnloaded;

            Owner.Children.Add(natureAssetRepresentation);

            // Dictionary.Add throws if this asset already has a representation.
            asset2Representation.Add(asset, natureAssetRepresentation);

            return natureAssetRepresentation;
        }

        private void OnRepresentationUnloaded(object sender, System.EventArgs e)
        {
            var actor = (NatureAssetRepresentation)sender;
            actor.Unloaded -= OnRepresentationUnloaded;
            asset2Representation.Remove(actor.Model);
        }

        public GameObject GetRepresentationOf(NatureAsset asset)
        {
            // The indexer throws KeyNotFoundException for an asset with no live representation,
            // such as one whose representation has already unloaded.
            return asset2Representation[asset];
        }
    }
}
