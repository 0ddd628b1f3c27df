/*
 * Checks particle emission, ageing and removal on an effect with one point emitter. Each test
 * builds an emitter context through Start and drives it with Advance, then reads the particle
 * state back from Particles. Setting Enabled to false after the first step stops any further
 * emission, so later steps only age and move the particles already released.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using QuaviBex.Particles;
using QuaviBex.Particles.Emitters;
using QuaviBex.Particles.Modifiers;
using Xunit;

namespace Game.Tests
{
    public class ParticleTests
    {
        /// <summary>
        /// Emits rate particles a second, moving right at 10 a second from (5, 0) and living 1 s;
        /// the effect runs in one step per Advance of up to half a second.
        /// </summary>
        private static EmitterContext Start(float rate, params IModifier[] modifiers)
        {
            var emitter = new PointEmitter
            {
                Position = new Vector2(5, 0),
                Angle = new VariableFloat(0, 0),
                ReleaseSpeed = new VariableFloat(10, 0),
                EmissionRate = rate,
                MinimumFrameRate = 2
            };
            foreach (var modifier in modifiers)
                emitter.Modifiers.Add(modifier);

            var effect = new ParticleEffect();
            effect.Emitters.Add(emitter);
            var context = new EffectContext();
            context.Initialize(effect);
            // Single throws unless the effect yields exactly one emitter context; with one emitter
            // added above, it returns that emitter's context.
            return context.Single();
        }

        [Fact]
        public void EmittedParticleStartsFromTheEmitterAndMoves()
        {
            var context = Start(10);

            context.Advance(0.1f);

            Assert.Equal(1, context.ActiveParticleCount);
            var particle = context.Particles[0];
            // After 0.1 s the particle has moved 10 × 0.1 = 1 from (5, 0) to (6, 0), yet its Age
            // is still expected to read 0.
            Assert.Equal(new Vector2(6, 0), particle.Position);
            Assert.Equal(new Vector2(10, 0), particle.Momentum);
            Assert.Equal(new Vector2(64), particle.Scale);
            Assert.Equal(1f, particle.TTL);
            Assert.Equal(0f, particle.Age);
        }

        [Fact]
        public void ModifiersChangeParticlesByAge()
        {
            var context = Start(10, new ScaleModifier(), new LinearForceModifier { Force = new Vector2(0, 10) });
            context.Advance(0.1f);
            context.Enabled = false;

            context.Advance(0.5f);

            var particle = context.Particles[0];
            // The 0.5 s step takes Age to 0.5. At that age the scale modifier is expected to have
            // brought the default 64 down to 48, and the force (0, 10) over 0.5 s gives a velocity
            // of (0, 5).
            Assert.Equal(0.5f, particle.Age, 3);
            Assert.Equal(48f, particle.Scale.X, 3);
            Assert.Equal(new Vector2(0, 5), particle.Velocity);
        }

        [Fact]
        public void ParticleAtTheSingularityIsNotPulled()
        {
            var context = Start(10, new SingularityModifier { Position = new Vector2(6, 0), Force = 10 });
            context.Advance(0.1f);
            context.Enabled = false;

            context.Advance(0.1f);
            // The particle sits exactly on the singularity at (6, 0), so the next 0.1 s step must
            // move it only by its own 10 a second, to (7, 0).
            Assert.Equal(new Vector2(7, 0), context.Particles[0].Position);
        }

        [Fact]
        public void RaisingTheCapacityOfAnEmitterWithAVisualEmitterKeepsEmitting()
        {
            var context = Start(10);
            context.Emitter.VisualEmitter = new PointEmitter();

            // The capacity is raised after a visual emitter is attached, and the next 0.1 s must
            // still release one particle.
            context.Emitter.MaxParticleCount += 5;
            context.Advance(0.1f);
            Assert.Equal(1, context.ActiveParticleCount);
        }

        [Fact]
        public void AllParticlesExpiringInOneStepAreRemoved()
        {
            var context = Start(30);
            context.Advance(0.1f);
            context.Enabled = false;
            // 30 a second over 0.1 s gives 3 particles, all of the same age.
            Assert.Equal(3, context.ActiveParticleCount);

            context.Advance(0.5f);
            Assert.Equal(3, context.ActiveParticleCount);
            context.Advance(0.5f);

            // The first 0.5 s step takes all three to age 0.5 of their 1 s TTL. The second takes
            // them to 1 together, and all three must be removed in that one step.
            Assert.Equal(0, context.ActiveParticleCount);
        }
    }
}
