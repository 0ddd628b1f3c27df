/*
 * Holds the runtime particle pool of one emitter within an effect; the first ActiveParticleCount
 * slots are live. Initialize must run before Advance, because it allocates the pool and, for
 * emitters with a VisualEmitter, one spawn trigger per slot. Advance splits the elapsed time into
 * capped steps and in each step expires particles, emits new ones, moves them and runs modifiers.
 * Afterwards every live particle's trigger can spawn children into the visual emitter's context.
 * Changes to the emitter's MaxParticleCount or VisualEmitter resize or rebuild the pool. Dispose
 * detaches from the emitter.
 */
namespace QuaviBex.Particles
{
    using System;
    using System.ComponentModel;
    using Emitters;
    using Extensions;
    using Microsoft.Xna.Framework;
    using Modifiers;

    public class EmitterContext : IDisposable
    {
        /// <summary>
        /// A one-element array acting as the parent transform for top-level emission, pinned with
        /// fixed so Emit can take a pointer. It is filled from the effect transform only when
        /// particles are not kept local.
        /// </summary>
        private readonly Particle[] local = new Particle[1];
        private readonly EffectContext context;
        private readonly EmitterTrigger trigger;
        private Particle[] particles;

        public Particle[] Particles
        {
            get { return particles; }
            private set
            {
                particles = value;
            }
        }

        /// <summary>
        /// One trigger per pool slot, indexed in parallel with particles. It stays null when the
        /// emitter has no VisualEmitter.
        /// </summary>
        private EmitterTrigger[] secondaryParticles;
        private EmitterContext visualEmitterContext;

        public EmitterContext(EffectContext context, Emitter emitter)
        {
            this.context = context;
            trigger = new EmitterTrigger(emitter);
            Enabled = true;
            Emitter = emitter;
            Emitter.PropertyChanged += EmitterPropertyChanged;
        }

        public EmitterTrigger Trigger
        {
            get { return trigger; }
        }

        public bool Enabled { get; set; }

        public Emitter Emitter { get; private set; }

        public EffectContext Effect
        {
            get { return context; }
        }

        public int ActiveParticleCount { get; private set; }
        internal void Initialize()
        {
            if (Emitter.VisualEmitter != null)
            {
                // Children of this emitter's particles are emitted into the visual emitter's
                // context.
                visualEmitterContext = context.GetEmitterContext(Emitter.VisualEmitter);
                secondaryParticles = new EmitterTrigger[Emitter.MaxParticleCount];
            }

            particles = new Particle[Emitter.MaxParticleCount];

            // Every slot is pre-created. A slot only becomes live when Emit raises
            // ActiveParticleCount past it.
            AllocateParticles(0, particles.Length);
        }

        private void AllocateParticles(int offset, int count)
        {
            for (var i = offset; i < offset + count; i++)
                particles[i] = new Particle();

            if (Emitter.VisualEmitter != null)
            {
                for (var i = offset; i < offset + count; i++)
                    secondaryParticles[i] = CreateEmitterTrigger(visualEmitterContext);
            }
        }

        /// <summary>
        /// Override point for the trigger given to each pool slot.
        /// </summary>
        protected virtual EmitterTrigger CreateEmitterTrigger(EmitterContext emitter)
        {
            return new EmitterTrigger(emitter.Emitter);
        }

        private void EmitterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Emitter.MaxParticleCount):
                {
                    // Before Initialize the pool is null, so only the active count is clamped.
                    // Growing from 100 to 150 resizes the pool and creates slots 100 to 149.
                    // Shrinking truncates it, and the clamp below drops any live particles past
                    // the new end.
                    var oldSize = particles?.Length ?? 0;
                    var newSize = Emitter.MaxParticleCount;
                    if (particles != null)
                    {
                        Array.Resize(ref particles, Emitter.MaxParticleCount);
                        if (secondaryParticles != null)
                            Array.Resize(ref secondaryParticles, Emitter.MaxParticleCount);
                        if (oldSize < newSize)
                            AllocateParticles(oldSize, newSize - oldSize);
                    }

                    ActiveParticleCount = Math.Min(ActiveParticleCount, Emitter.MaxParticleCount);
                    break;
                }
                case nameof(Emitter.VisualEmitter):
                    // Changing VisualEmitter discards every live particle and rebuilds the slots,
                    // or clears the triggers when it becomes null.
                    ActiveParticleCount = 0;
                    visualEmitterContext =
                        Emitter.VisualEmitter == null ? null : context.GetEmitterContext(Emitter.VisualEmitter);
                    secondaryParticles =
                        Emitter.VisualEmitter == null ? null : new EmitterTrigger[Emitter.MaxParticleCount];

                    if (particles != null)
                        AllocateParticles(0, particles.Length);
                    break;
            }
        }

        public unsafe void Advance(float elapsedSeconds)
        {
            if (!Effect.KeepLocal)
            {
                // The effect's world transform becomes the parent for this frame's top-level
                // emissions.
                local[0].Position = Effect.WorldTransform.Translation;
                local[0].Rotation = Effect.WorldTransform.Rotation;
                local[0].Scale = Effect.WorldTransform.Scale;
            }

            // Steps are capped at 1 / MinimumFrameRate. The last step takes exactly the remainder,
            // so timeLeft reaches zero and the loop ends. At 30 fps a 0.1 s frame runs in about
            // three steps.
            var maxFrameTime = 1.0f / Emitter.MinimumFrameRate;
            var timeLeft = elapsedSeconds;
            while (timeLeft != 0)
            {
                var dt = Math.Min(timeLeft, maxFrameTime);
                // Expiring first frees slots for this step's emission. Emitting before ApplyMotion
                // moves new particles in the same step.
                Expire(dt);
                // Emitted emitters never spawn on their own. They only receive particles when a
                // parent particle's trigger calls Emit.
                if (Enabled && Emitter.Enabled && !Emitter.IsEmitted)
                {
                    var count = trigger.TriggerEmitter(dt);
                    if (count > 0)
                        fixed (Particle* t = local)
                            Emit(t, count, trigger.SpawnTime);
                }

                ApplyMotion(dt);

                // Modifiers run after motion, so the velocity they add is folded into momentum
                // during the next step.
                TriggerModifiers(dt);
                timeLeft -= dt;
            }

            if (Emitter.VisualEmitter != null)
            {
                // Secondary spawning runs once with the full elapsed time and passes each live
                // particle as the parent of its children.
                fixed (Particle* p = particles)
                    for (var i = 0; i < ActiveParticleCount; i++)
                    {
                        var t = secondaryParticles[i];
                        var count = t.TriggerEmitter(elapsedSeconds);
                        if (count > 0)
                            visualEmitterContext.Emit(p + i, count, t.SpawnTime);
                    }
            }
        }

        /// <summary>
        /// Removes particles by swapping. A particle whose TTL runs out is overwritten by the last
        /// live one, and p stays put so the moved particle is checked next. The loop runs exactly
        /// the original count, so each particle loses time once. Live [A, B, C] with A expired
        /// becomes [C, B], so order is not kept.
        /// </summary>
        private unsafe void Expire(float elapsedSeconds)
        {
            fixed (Particle* start = particles)
            {
                var p = start;
                var lastParticle = start + ActiveParticleCount - 1;

                for (int i = 0, count = ActiveParticleCount; i < count; i++)
                {
                    p->TTL = p->TTL - elapsedSeconds;

                    if (p->TTL <= 0.0f)
                    {
                        *p = *lastParticle--;
                        ActiveParticleCount--;
                    }
                    else
                        p++;
                }
            }
        }

        private unsafe void TriggerModifiers(float elapsedSeconds)
        {
            fixed (Particle* p = particles)
                foreach (var m in Emitter.Modifiers)
                    m.Process(Effect, elapsedSeconds, p, ActiveParticleCount);
        }

        private unsafe void ApplyMotion(float elapsedSeconds)
        {
            fixed (Particle* start = particles)
            {
                var p = start;
                for (var i = 0; i < ActiveParticleCount; i++)
                {
                    // Velocity acts as a per-step impulse: it is added to momentum and then
                    // cleared. Momentum (0, 10) over 0.5 s moves the particle 5 units in y.
                    p->Momentum += p->Velocity;
                    p->Velocity = Vector2.Zero;
                    p->Position += p->Momentum * elapsedSeconds;
                    p++;
                }
            }
        }

        internal unsafe void Emit(Particle* particle, int count, TimeSpan time)
        {
            // The count is clamped to the free slots: capacity 100 with 98 live and 5 requested
            // emits 2.
            count = Math.Min(particles.Length - ActiveParticleCount, count);
            if (count <= 0)
                return;

            fixed (Particle* p = particles)
            {
                // New particles are initialised directly after the live ones, so raising
                // ActiveParticleCount at the end makes them live.
                Emitter.InitializeParticles(p + ActiveParticleCount, count, time);

                // For child particles, the spawn offset is scaled and rotated by the parent and
                // moved to the parent's position. Velocity is rotated, and rotation, scale and
                // colour are combined with the parent's.
                if (Emitter.IsEmitted)
                {
                    for (var i = 0; i < count; i++)
                    {
                        var target = p + ActiveParticleCount + i;
                        target->Position = VectorEx.TransformNormal(target->Position, particle->Scale,
                            particle->Rotation) + particle->Position;
                        target->Velocity = VectorEx.Rotate(target->Velocity, particle->Rotation);
                        target->Rotation += particle->Rotation;
                        target->Scale *= particle->Scale;
                        target->Color *= particle->Color;
                    }
                }
                else if (!Effect.KeepLocal)
                {
                    // Top-level particles not kept local are converted to world space when they
                    // spawn and are not transformed again at render time.
                    for (var i = 0; i < count; i++)
                    {
                        var target = p + ActiveParticleCount + i;
                        Effect.WorldTransform.TransformPoint(ref target->Position);
                        Effect.WorldTransform.TransformVector(ref target->Velocity);
                        target->Rotation += particle->Rotation;
                        target->Scale *= particle->Scale;
                    }
                }
            }

            // Each newly filled slot's trigger restarts, so a new particle does not inherit the
            // spawn timing of the slot's previous occupant.
            if (Emitter.VisualEmitter != null)
                for (var i = ActiveParticleCount; i < ActiveParticleCount + count; i++)
                    secondaryParticles[i].Reset();
            ActiveParticleCount += count;
        }

        public void Reset()
        {
            // The pool keeps its contents. Dropping the live count hides them, and they are
            // overwritten by later emission.
            ActiveParticleCount = 0;
            trigger.Reset();
        }

        public void Dispose()
        {
            // Unsubscribing stops the emitter from calling back into this context. The arrays are
            // released, so Advance cannot be used afterwards.
            Emitter.PropertyChanged -= EmitterPropertyChanged;
            particles = null;
            secondaryParticles = null;
            visualEmitterContext = null;
        }
    }
}
