/*
 * Shows a mine asset with an icon and two sprite stacks: one on the surface at the mine's slot and
 * one underground beneath its patch. Loading fetches the atlas, the visual description for the
 * mine's VisualName and the animation service, builds both stacks, and then listens for the mine's
 * InUse flag. Each InUse change clears every child and rebuilds the stacks from the used or unused
 * sprite lists. Unloading releases the shared asset visuals before the base unload and drops the
 * InUse handler afterwards.
 */
using Reus.Model;
using Reus.Model.Mines;
using Reus.View.Components;
using Reus.View.Common;
using Reus.View.Components;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using QuaviBex.Animation;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.Graphics;

namespace Reus.View.Nature.Mines
{
    using System.Linq;

    public class MineRepresentation : GameObject, IRepresentation<MineAsset>
    {
        private const string MineAtlasResourceName = "Textures/Assets/Assets";

        /// <summary>
        /// Description is null until OnLoad has run.
        /// </summary>
        public MineVisualDescription Description { get { return description; } }

        /// <summary>
        /// Each InUse change replaces this object, so a reference read earlier no longer points at
        /// a live child.
        /// </summary>
        public GameObject Underground { get { return undergroundSprite; } }
        public MineAsset Model { get { return model; } }

        private readonly MineAsset model;
        private readonly IconComponent iconComponent;
        private MineVisualDescription description;
        private GameObject surfaceSprite;
        private GameObject undergroundSprite;
        private TextureAtlas mineAtlas;
        private CommonAssetVisuals commonAssetVisuals;
        private IAnimationService animationService;

        /// <summary>
        /// The icon component is added at construction but only gets its content in OnLoad, once
        /// the description is known.
        /// </summary>
        public MineRepresentation(MineAsset mine) : base(mine.Definition.Name)
        {
            model = mine;
            iconComponent = new IconComponent();
            Components.AddComponent(iconComponent);
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            var contentManager = Environment.Services.GetService<ContentManager>();
            mineAtlas = contentManager.Load<TextureAtlas>(MineAtlasResourceName);
            // The description is looked up by the definition's VisualName and must be loaded
            // before the icon and sprites can be set up.
            description = contentManager.Load<MineVisualDescriptionDatabase>("Settings/View/Mines")[Model.Definition.VisualName];
            animationService = Environment.Services.GetService<IAnimationService>();

            description.Icon.Initialize(iconComponent);

            CreateSprites();

            Model.PropertyChanged[MineProperties.InUse] += OnInUseChanged;

            // The visuals get a copy of the children at load, so stacks rebuilt after an InUse
            // change are not part of that copy.
            commonAssetVisuals = new CommonAssetVisuals(Environment, Model, Children.ToList(), Model.Patch);
        }

        private void OnInUseChanged(object sender, PropertyChangedEventArgs<MineProperties> e)
        {
            // Clearing all children drops both old stacks before the new ones are built, so
            // neither stack appears twice.
            Children.Clear();
            CreateSprites();
        }

        private void CreateSprites()
        {
            surfaceSprite = new GameObject(Name + ".Surface");
            surfaceSprite.Components.AddComponent(new CompositRenderableComponent(2500) { SortMode = CompositRenderableComponent.RenderableSortMode.QueueSortMode });
            // The shadow and both sprite lists switch to their Used variants while the mine is in
            // use.
            surfaceSprite.Components.AddComponent(new ShadowComponent(Model.InUse ? description.SurfaceShadowUsed : description.SurfaceShadow, 1));
            surfaceSprite.Components.AddComponent(new SurfacePositionComponent(Model.Slot.PlanetPosition.X, Model.Slot.PlanetPosition.Y, true, Model.Definition.WaterDepth));
            Children.Add(surfaceSprite);

            var surfaceSpriteNames = Model.InUse ? description.SurfaceSpritesUsed : description.SurfaceSprites;
            for (var i = 0; i < surfaceSpriteNames.Length; i++)
            {
                var gameObject = new GameObject();
                gameObject.Components.AddComponent(new Spatial2D());
                var name = surfaceSpriteNames[i];
                // A name that matches an atlas animation gets a sprite component built from the
                // index alone, plus a looping clip started on its sprite property. Any other name
                // is shown as a fixed sprite from the atlas. In both branches the array index is
                // passed to the component.
                if (mineAtlas.Animations.Contains(name))
                {
                    gameObject.Components.AddComponent(new TextureAtlasSpriteComponent(MineAtlasResourceName, i));

                    surfaceSprite.Children.Add(gameObject);

                    animationService.StartAnimation(
                        new AnimationClip<TextureAtlasSprite>(
                            mineAtlas.Animations[name],
                            LoopBehavior.Loop
                        ),
                        gameObject.Properties.Get(TextureAtlasSpriteComponent.SpritePropertyMeta),
                        null
                    );
                }
                else
                {
                    gameObject.Components.AddComponent(new TextureAtlasSpriteComponent(MineAtlasResourceName, name, i));

                    surfaceSprite.Children.Add(gameObject);
                }
            }

            // The scale is set on the container after its children exist; the underground stack
            // gets the same value.
            surfaceSprite.SetValue(Spatial2D.ScalePropertyMeta, new Vector2(0.11111111f));

            undergroundSprite = new GameObject(Name + ".Underground");
            undergroundSprite.Components.AddComponent(new CompositRenderableComponent(3401) { SortMode = CompositRenderableComponent.RenderableSortMode.QueueSortMode });
            // The underground stack sits at relative coordinate 0.5 of the patch rather than at
            // the slot, at vertical position 0 with a displacement of -30.
            undergroundSprite.Components.AddComponent(new SurfacePositionComponent(Model.Patch.GetRelativeCoordinate(0.5f), 0f, true, Model.Definition.WaterDepth));
            undergroundSprite.SetValue(SurfacePositionComponent.VerticalDisplacementPropertyMeta, -30f);
            Children.Add(undergroundSprite);

            // Each name follows the same animation-or-fixed-sprite rule as the surface list.
            var undergroundSpriteNames = Model.InUse ? description.UndergroundSpritesUsed : description.UndergroundSprites;
            for (var i = 0; i < undergroundSpriteNames.Length; i++)
            {
                var gameObject = new GameObject();
                gameObject.Components.AddComponent(new Spatial2D());
                var name = undergroundSpriteNames[i];
                if (mineAtlas.Animations.Contains(name))
                {
                    gameObject.Components.AddComponent(new TextureAtlasSpriteComponent(MineAtlasResourceName, i));

                    undergroundSprite.Children.Add(gameObject);

                    animationService.StartAnimation(
                        new AnimationClip<TextureAtlasSprite>(
                            mineAtlas.Animations[name],
                            LoopBehavior.Loop
                        ),
                        gameObject.Properties.Get(TextureAtlasSpriteComponent.SpritePropertyMeta),
                        null
                    );
                }
                else
                {
                    gameObject.Components.AddComponent(new TextureAtlasSpriteComponent(MineAtlasResourceName, name, i));

                    undergroundSprite.Children.Add(gameObject);
                }
            }

            undergroundSprite.SetValue(Spatial2D.ScalePropertyMeta, new Vector2(0.11111111f));
        }

        protected override void OnUnload()
        {
            // The shared visuals are released first, while the children they were given are still
            // attached.
            commonAssetVisuals.Unload();

            base.OnUnload();

            Model.PropertyChanged[MineProperties.InUse] -= OnInUseChanged;
        }
    }
}
