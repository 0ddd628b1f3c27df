/*
 * Builds the visuals for a nature asset from content-defined visual sets and events, and defines
 * the game object that ties those visuals to the asset's lifetime. The factory picks one
 * weighted-random visual set per asset and creates one child per positioned asset, each dressed
 * with that set's visualizations and wired to the configured events. Initialize must run before
 * CreateRepresentation, because it resolves named events and stores the database used for the
 * set's own named events.
 */
using System.Linq;
using Reus.View.Common;
using Reus.View.Components;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Reus.Model;
using Reus.View.Nature.Events;
using QuaviBex;
using QuaviBex.Game;
using QuaviBex.Game2D;

namespace Reus.View.Nature
{
    public class StandardFloraRepresentationFactory : IFloraRepresentationFactory, INamedObject
    {
        [ContentSerializer]
        public string Name { get; private set; }
        [ContentSerializer]
        public IconComponentFactory Icon { get; private set; }
        [ContentSerializer(Optional = true)]
        public float ArtistScale { get; private set; }
        [ContentSerializer(CollectionItemName = "Set")]
        public VisualizationSet[] VisualSets { get; private set; }

        [ContentSerializer(FlattenContent = true, CollectionItemName = "Event")]
        public IEvent[] Events { get { return events; } private set { events = value; } }
        private IEvent[] events;

        [ContentSerializer(FlattenContent = true, CollectionItemName = "NamedEvent")]
        private string[] NamedEvents { get; set; }

        private RepresentationFactoryDatabase repDatabase;

        /// <summary>
        /// ArtistScale is optional in content, so this value stays when the element is missing, and
        /// it becomes the scale of every child.
        /// </summary>
        public StandardFloraRepresentationFactory()
        {
            ArtistScale = 0.11111111f;
        }

        public void Initialize(RepresentationFactoryDatabase database)
        {
            repDatabase = database;
            // Named events are resolved through the database and appended after the inline events;
            // each call appends them again.
            Events = Events.Concat(NamedEvents.Select(evt => database.NamedEvents[evt].Event)).ToArray();
        }

        public NatureAssetRepresentation CreateRepresentation(NatureAsset natureAsset, NatureAssetRepresentation oldAsset, bool isRuntimeAdd)
        {
            // One set is drawn for the whole representation, so all children share its wind,
            // drift, visualizations and events.
            var visualSet = RandomHelper.NextWeighted(VisualSets, s => s.Chance);

            var gameObject = new NatureAssetRepresentation(Name, natureAsset);

            var iconComponent = Icon.CreateIconComponent();
            gameObject.Components.AddComponent(iconComponent);

            // A flora asset adds its Manuholders; for example, a plant with two manuholders yields
            // three children, each placed at its own slot's planet position.
            var assets = new Asset[] { natureAsset };
            if (natureAsset is FloraAsset)
            {
                assets = assets.Concat(((FloraAsset)natureAsset).Manuholders).ToArray();
            }

            foreach (var asset in assets)
            {
                var child = new GameObject();
                child.Components.AddComponent(new SurfacePositionComponent(GetHorizontalPosition(asset), GetVerticalPosition(asset), true, 1));
                child.Components.AddComponent(new CompositRenderableComponent(2500));
                if (visualSet.WindStrength > 0)
                {
                    child.Components.AddComponent(new WindComponent(visualSet.WindStrength));
                }
                if (visualSet.Drift > 0)
                {
                    child.Components.AddComponent(new DriftComponent(visualSet.Drift));
                }
                
                foreach (var visualization in visualSet)
                {
                    // A chance of 1 or more always adds the visualization, while a chance of 0.3
                    // adds it on about 30 percent of draws, rolled separately for each child.
                    if (visualization.Chance >= 1 || RandomHelper.NextFloat() <= visualization.Chance)
                    {
                        visualization.AddVisualization(child);
                    }
                }

                gameObject.Children.Add(child);
                
                child.SetValue(Spatial2D.ScalePropertyMeta, new Vector2(ArtistScale));

                // Events run after the child is attached, in this order: factory events, then the
                // set's inline events, then its named events looked up in the stored database.
                foreach (var evt in Events.Concat(visualSet.Events).Concat(visualSet.NamedEvents.Select(evt => repDatabase.NamedEvents[evt].Event)))
                {
                    evt.Initialize(child, asset, gameObject, isRuntimeAdd);
                }
            }

            return gameObject;
        }

        public Icon CreateIcon(ContentManager contentManager)
        {
            return Icon.CreateIcon(contentManager);
        }

        private float GetVerticalPosition(Asset asset)
        {
            return asset.Slot.PlanetPosition.Y;
        }
        
        public float GetHorizontalPosition(Asset asset)
        {
            return asset.Slot.PlanetPosition.X;
        }
    }

    public class NatureAssetRepresentation : GameObject, IRepresentation<NatureAsset>
    {
        public NatureAsset Model { get; private set; }
        
        public NatureAssetRepresentation(string name, NatureAsset asset) : base(name)
        {
            Model = asset;
        }

        private CommonAssetVisuals commonAssetVisuals;

        protected override void OnLoad()
        {
            base.OnLoad();

            Model.Removed += OnAssetRemoved;

            // The visuals receive a copy of the children present at load, so children added later
            // are not included.
            commonAssetVisuals = new CommonAssetVisuals(Environment, Model, Children.ToList(), Model.Patch);
        }

        protected override void OnUnload()
        {
            commonAssetVisuals.Unload();
            
            base.OnUnload();

            Model.Removed -= OnAssetRemoved;
        }

        private void OnAssetRemoved(object sender, AssetRemovedEventArgs e)
        {
            // Removing the model asset destroys this representation, which unloads it and lets
            // Flora drop its map entry.
            Destroy();
        }
    }
}
