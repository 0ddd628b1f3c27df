/*
 * Draws an emitter's particles as sprites cut from one horizontal strip of equal-width frames. The
 * constructor loads the texture through the emitter's content manager, sets the sprite origin and
 * allocates one render transform per particle slot. CalculateRenderTransforms fills those
 * transforms by particle index. Draw reads them by the same index, so it shows the transforms from
 * the most recent calculation. Emitters with a VisualEmitter draw nothing themselves.
 */
namespace QuaviBex.Game2D.Particles
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using QuaviBex.Graphics;
    using QuaviBex.Particles;
    using QuaviBex.Particles.Emitters;

    internal class InternalEmitterContext : EmitterContext
    {
        public InternalEmitterContext(InternalEffectContext context, Emitter emitter)
            : base(context, emitter)
        {
            // Atlas-backed textures throw here, so only the plain Texture2D path is reached.
            if (emitter.TextureName.IsInTextureAtlas)
                throw new NotSupportedException();
            ConfigureFromTexture(emitter.TextureName.ContentManager.Load<Texture2D>(emitter.TextureName.Name));
            renderTransforms = new ParticleRenderTransform[emitter.MaxParticleCount];
        }

        private void ConfigureFromTexture(Texture2D obj)
        {
            texture = obj;
            sourceRect = null;
            // A TextureImageWidth of zero or less makes the whole texture width a single frame.
            var imageWidth = Emitter.TextureImageWidth <= 0 ? texture.Width : Emitter.TextureImageWidth;
            // The automatic origin is the centre of one frame: a 64×32 frame gives (32, 16). The
            // shift halves as an integer, so a width of 33 gives 16.
            origin = Emitter.HasAutoTextureOrigin
                ? new Vector2(imageWidth >> 1, texture.Height >> 1)
                : Emitter.TextureOrigin;
        }

        private void ConfigureFromTextureAtlas(TextureAtlas obj)
        {
            var sprite = obj.Sprites[Emitter.TextureName.Name];
            texture = sprite.Texture;
            sourceRect = sprite.SourceRectangle;
            origin = Emitter.HasAutoTextureOrigin
                ? new Vector2(sprite.Origin.X, sprite.Origin.Y)
                : Emitter.TextureOrigin;
        }


        public void Draw(RenderManager2D renderManager, Vector4 tint, float depth, bool applyParallax)
        {
            if (IsEmitterEmitter)
                return;
            var imageWidth = Emitter.TextureImageWidth <= 0 ? texture.Width : Emitter.TextureImageWidth;
            // Integer frame count across the strip: a 256-wide texture with 64-wide frames holds
            // 4.
            var textureStatesPerRow = texture.Width/imageWidth;
            // The current blend state is kept and restored at the end, so later sprites in the
            // batch are unaffected.
            var blendState = renderManager.SpriteBatch.BlendState;
            renderManager.SpriteBatch.BlendState = GetBlendState();

            for (var i = 0; i < ActiveParticleCount; i++)
            {
                var particle = Particles[i];
                var color = Color.White;

                switch (Emitter.BlendMode)
                {
                    case EmitterBlendMode.Alpha:
                        // Alpha mode premultiplies. The tinted RGB with alpha 1 is scaled by the
                        // particle alpha times the tint alpha. Particle (1, 0.5, 0, 0.5) with a
                        // white opaque tint becomes (0.5, 0.25, 0, 0.5).
                        color = new Color(new Vector4(particle.Color.X, particle.Color.Y, particle.Color.Z, 1f) *
                                          new Vector4(tint.X, tint.Y, tint.Z, 1f) *
                                          particle.Color.W * tint.W);
                        break;
                    case EmitterBlendMode.Add:
                    case EmitterBlendMode.None:
                        // Additive and opaque modes multiply all four channels by the tint.
                        color = new Color(particle.Color * tint);
                        break;
                }

                // TextureIndex wraps around the frame count: index 5 with 4 frames picks frame 1,
                // whose source x is one frame width.
                var spriteIndex = particle.TextureIndex%textureStatesPerRow;
                renderManager.SpriteBatch.Draw(
                    texture,
                    renderTransforms[i].Position,
                    new Rectangle(spriteIndex*imageWidth, 0, imageWidth, texture.Height),
                    renderTransforms[i].Size,
                    renderTransforms[i].Rotation,
                    origin,
                    color,
                    depth,
                    SpriteEffects.None,
                    applyParallax);
            }

            renderManager.SpriteBatch.BlendState = blendState;
        }

        public void CalculateRenderTransforms()
        {
            if (IsEmitterEmitter)
                return;
            // The effect rotation's trig values are computed once per call rather than per
            // particle.
            var cos = (float) Math.Cos(Effect.WorldTransform.Rotation);
            var sin = (float) Math.Sin(Effect.WorldTransform.Rotation);
            var imageWidth = Emitter.TextureImageWidth <= 0 ? texture.Width : Emitter.TextureImageWidth;
            // Frame aspect ratio, used to stretch Y: a 64×32 frame gives 0.5, so a particle scale
            // of (2, 2) draws as (2, 1).
            var ratio = (float) texture.Height/imageWidth;

            for (var i = 0; i < ActiveParticleCount; i++)
            {
                var particle = Particles[i];

                var s = particle.Scale;
                var p = particle.Position;
                var r = particle.Rotation;

                // Particles kept in effect-local space are brought to world space here by scaling,
                // rotating and translating. Otherwise Emit already placed them in world space at
                // spawn.
                if (Effect.KeepLocal)
                {
                    p *= Effect.WorldTransform.Scale;
                    p = new Vector2(p.X*cos - p.Y*sin, p.X*sin + p.Y*cos) + Effect.WorldTransform.Translation;
                    r += Effect.WorldTransform.Rotation;
                    s *= Effect.WorldTransform.Scale;
                }

                renderTransforms[i].Position = p;
                renderTransforms[i].Rotation = r;
                renderTransforms[i].Size = new Vector2(s.X, s.Y*ratio);
            }
        }

        public RectangleF BoundingRectangle { get; private set; }

        private Texture2D texture;
        private Rectangle? sourceRect;
        private Vector2 origin;

        private ParticleRenderTransform[] renderTransforms;

        private struct ParticleRenderTransform
        {
            public Vector2 Position;
            public Vector2 Size;
            public float Rotation;
        }

        /// <summary>
        /// An unknown blend mode throws before any particle is drawn.
        /// </summary>
        private BlendState GetBlendState()
        {
            switch (Emitter.BlendMode)
            {
                case EmitterBlendMode.Alpha:
                    return BlendState.AlphaBlend;
                case EmitterBlendMode.Add:
                    return BlendState.Additive;
                case EmitterBlendMode.None:
                    return BlendState.Opaque;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// True when this emitter's particles act as spawn points for another emitter, in which
        /// case Draw and CalculateRenderTransforms do nothing.
        /// </summary>
        public bool IsEmitterEmitter => Emitter.VisualEmitter != null;
    }
}
