/*
 * Shows a nature asset as a sprite with a bubble particle effect at a fixed local position of
 * (400, 550). The sprite name is not known at construction. OnLoad looks up the asset's flora
 * visual in the settings and copies its image path into the sprite before the base load runs.
 */
namespace Reus.View.Giants
{
    using System;
    using System.Linq;

    using Reus.View.Common;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;

    using Model;

    using Reus.View.Nature;

    using QuaviBex;
    using QuaviBex.Animation;
    using QuaviBex.Animation.Easing;
    using QuaviBex.Animation.Transitions;
    using QuaviBex.Content;
    using QuaviBex.Game;
    using QuaviBex.Game2D;
    using QuaviBex.Input;

    /// <summary>
    /// A wrapper around a migration asset.
    /// </summary>
    public class MigrationAssetRepresentation : GameObject, IRepresentation<NatureAsset>
    {
        TextureAtlasSpriteComponent tasc;
        public MigrationAssetRepresentation(SkeletalGiantRepresentation giant, NatureAsset asset)
        {
            this.Model = asset;

            this.Components.AddComponent(new Spatial2D(new Vector2(400, 550)));
            this.tasc = new TextureAtlasSpriteComponent(@"Textures/Assets/Assets", 400);
            var particles = new ParticleSystemComponent(@"Particles/Particles/migratebubble", 500);
            this.Components.AddComponent(tasc);
            this.Components.AddComponent(particles);
        }
        protected override void OnLoad()
        {
            var contentmanager = this.Environment.Services.GetService<ReferencedContentManager>();
            var floraSettings = contentmanager.Load<RepresentationFactoryDatabase>("Settings/View/Flora");
            // The cast throws if the entry for the asset's visual name is not a standard flora
            // factory, and First below throws if the first visual set has no image visualization.
            var flora = (StandardFloraRepresentationFactory)floraSettings[this.Model.Definition.VisualName];
            var visual = flora.VisualSets[0].Visuals.OfType<ImageVisualization>().First();

            this.tasc.SpriteName = visual.Path;
            base.OnLoad();
        }

        public void OnMigrationAssetRemoved()
        {
            this.Destroy();
        }

        public NatureAsset Model { get; private set; }
    }
}
