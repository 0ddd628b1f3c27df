/*
 * Specializes the effect context: the CreateEmitterContext override supplies
 * InternalEmitterContext objects, and Draw and CalculateRenderTransforms cast each enumerated
 * context to that type and forward to it. Update advances every context by the elapsed time,
 * totals their active particles and raises NumParticlesChanged when that total differs from the
 * stored one. The content manager given to the constructor is kept and exposed through Content.
 */
using System;
using Microsoft.Xna.Framework;

using QuaviBex.Content;
using QuaviBex.Graphics;
using QuaviBex.Particles;
using QuaviBex.Particles.Emitters;

namespace QuaviBex.Game2D.Particles
{
    internal class InternalEffectContext : EffectContext
    {   
        public InternalEffectContext(ReferencedContentManager content)
	    {
            contentManager = content;
	    }

        public event EventHandler<EventArgs> NumParticlesChanged;

        public ReferencedContentManager Content
        {
            get { return contentManager; }
        }

        public int NumParticles
        {
            get { return numParticles; }
        }

        public void Draw(RenderManager2D renderManager, Vector4 tint, float depth, bool enableParallax)
        {
            foreach (InternalEmitterContext context in this)
                context.Draw(renderManager, tint, depth, enableParallax);
        }

        public void Update(float elapsedTime)
        {
            int new_num_particles = 0;

            foreach (EmitterContext context in this)
            {
                context.Advance(elapsedTime);
                new_num_particles += context.ActiveParticleCount;
            }

            // The event fires before numParticles is stored, so a handler reading NumParticles
            // still sees the old total; going from 5 particles to 0, it reads 5. A first Update
            // that finds no particles raises nothing, since the count starts at 0.
            if (NumParticles != new_num_particles)
            {
                if (NumParticlesChanged != null)
                    NumParticlesChanged(this, EventArgs.Empty);
            }

            numParticles = new_num_particles;
        }

        protected override EmitterContext CreateEmitterContext(Emitter visualEmitter)
        {
            return new InternalEmitterContext(this, visualEmitter);
        }

        public void CalculateRenderTransforms()
        {
            foreach (InternalEmitterContext context in this)
                context.CalculateRenderTransforms();
        }

        public RectangleF BoundingRectangle { get; private set; }

        private int numParticles;
        private readonly ReferencedContentManager contentManager;
    }
}
