using System;
using Reus.View.Common;
using Reus.View.Components;
using Microsoft.Xna.Framework;
using Reus.Model;
using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.Graphics;

namespace Reus.View
{
    internal class BoulderRepresentation : GameObject, IRepresentation<Boulder>
    {
        private GameObject graphics;
        private TextureAtlasSpriteComponent textureAtlasSpriteComponent;

        public BoulderRepresentation(Boulder boulder)
        {
            Model = boulder;
            Components.AddComponent(new SurfacePositionComponent(Model.Patch, .5f, .5f, true));
        }

        public Boulder Model { get; private set; }

        protected override void OnLoad()
        {
            base.OnLoad();
            var aService = Environment.Services.GetService<IAnimationService>();
            const int count = 10;
            for (int i = 0; i < count; i++)
            {
                graphics = new GameObject("Boulder.Graphics");
                // The offset is drawn from x in -10..10 and y in -15..15. The scale is the
                // reciprocal of a value in 18..50, so it runs from 0.02 up to about 0.056.
                graphics.Components.AddComponent(new Spatial2D(
                    position: new Vector2(RandomHelper.NextFloat(-10, 10), RandomHelper.NextFloat(-15, 15)),
                    rotation: 0.0f,
                    scale: new Vector2(1 / RandomHelper.NextFloat(18f, 50f))));
                graphics.Components.AddComponent(
                    textureAtlasSpriteComponent = new TextureAtlasSpriteComponent("Textures/Assets/Assets"));
                Children.Add(graphics);

                var delay = RandomHelper.NextFloat(1.0f, 5.0f);
                var random = RandomHelper.NextFloat();
                // Draws below 0.5 play spiritstone_rock, all others play spiritstone.
                var spritePath = random < 0.5f ? "spiritstone_rock" : "spiritstone";
                var animation = textureAtlasSpriteComponent.Atlas.Animations[spritePath];
                var animator = aService.StartAnimation(animation,
                    graphics.Properties.Get(TextureAtlasSpriteComponent.SpritePropertyMeta));

                // A per-iteration local is captured because the graphics field is overwritten on
                // each pass; capturing the field would make every handler destroy only the last
                // child.
                var animatedGraphics = graphics;
                animator.AnimationFinished += (s, e) =>
                {
                    animatedGraphics.Destroy();
                };
            }
        }
    }
}
