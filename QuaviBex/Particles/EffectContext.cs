using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using QuaviBex.Graphics;
using QuaviBex.Particles.Emitters;
using System.Collections.Specialized;

namespace QuaviBex.Particles
{
    /// <summary>
    /// Defines an effect instance aggregating the sum of all the effects <see cref="EmitterContext"/>.
    /// </summary>
    public class EffectContext : IEnumerable<EmitterContext>, IDisposable
    {
        private ParticleEffect effect;

        /// <summary>
        /// Gets a value indicating whether this effect instance should keep local.
        /// </summary>
        /// <value><c>true</c> if keep local; otherwise, <c>false</c>.</value>
        public bool KeepLocal
        {
            get { return this.effect.KeepLocal; }
        }

        /// <summary>
        /// Gets the world transform.
        /// </summary>
        /// <value>The world transform.</value>
        [Browsable(false)]
        public SrtTransform WorldTransform
        {
            get
            {
                return this.worldTransform;
            }
        }

        private SrtTransform worldTransform = new SrtTransform();

        private readonly List<EmitterContext> emitters = new List<EmitterContext>();

        /// <summary>
        /// Initializes a new instance of the <see cref="EffectContext"/> class.
        /// </summary>
        public EffectContext()
        {
        }

        /// <summary>
        /// Initializes this EffectContext with the current ParticleEffect. This can be called
        ///  multiple times to fix up the context.
        /// </summary>
        /// <param name="effect">The particle effect.</param>
        public virtual void Initialize(ParticleEffect effect)
        {
            // Calling this again adds contexts only for emitters that lack one and subscribes once.
            // The emitter list is not cleared first.
            if (this.effect != null)
            {
                this.effect.Emitters.CollectionChanged -= this.EffectEmitterCollectionChanged;
            }
            this.effect = effect;

            foreach (Emitter emitter in effect.Emitters)
            {
                if (!this.emitters.Any(c => c.Emitter == emitter))
                {
                    this.AddEmitter(emitter);
                }
            }

            foreach (EmitterContext context in this.emitters.ToList())
            {
                // Initializes every context, including ones that already existed before this call.
                context.Initialize();
            }

            this.effect.Emitters.CollectionChanged += this.EffectEmitterCollectionChanged;
        }

        private void EffectEmitterCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                // just swap
                var temp = this.emitters[e.NewStartingIndex];
                this.emitters[e.NewStartingIndex] = this.emitters[e.OldStartingIndex];
                this.emitters[e.OldStartingIndex] = temp;                
            }
            else
            {
                // A Replace carries both new and old items, so adding before removing keeps a
                // valid context while the change is applied.
                if (e.NewItems != null)
                {
                    EmitterContext ctx;
                    foreach (Emitter newEmitter in e.NewItems)
                    {
                        ctx = this.AddEmitter(newEmitter);
                        ctx.Initialize();
                    }
                }
                if (e.OldItems != null)
                {
                    foreach (Emitter oldEmitter in e.OldItems)
                    {
                        this.RemoveEmitter(oldEmitter);
                    }
                }
            }
        }

        private void RemoveEmitter(Emitter emitter)
        {
            // Only the first context for the emitter is removed; Initialize keeps one context
            // per emitter.
            EmitterContext ctx = this.emitters.FirstOrDefault(e => e.Emitter == emitter);
            if (ctx != null)
            {
                this.emitters.Remove(ctx);
            }
        }

        private EmitterContext AddEmitter(Emitter emitter)
        {
            EmitterContext ctx = this.CreateEmitterContext(emitter);
            this.emitters.Add(ctx);
            return ctx;
        }

        /// <summary>
        /// Gets a emitter context corresponding to the given visual emitter.
        /// </summary>
        /// <param name="visualEmitter">The visual emitter.</param>
        /// <returns>EmitterContext.</returns>
        public EmitterContext GetEmitterContext(Emitter visualEmitter)
        {
            EmitterContext emitterCtx = this.emitters.FirstOrDefault(emitter => emitter.Emitter == visualEmitter);

            if (emitterCtx == null)
            {
                // A context created here is initialized, like the ones built through
                // Initialize and the collection handler.
                emitterCtx = this.AddEmitter(visualEmitter);                
                emitterCtx.Initialize();
            }

            return emitterCtx;
        }

        /// <summary>
        /// This method is called by the default Initialize to create the emitter contexts
        /// (which will contain the state for each visual emitter).
        /// </summary>
        /// <param name="visualEmitter">The visual emitter.</param>
        /// <returns>A new EmitterContext instance.</returns>
        protected virtual EmitterContext CreateEmitterContext(Emitter visualEmitter)
        {
            return new EmitterContext(this, visualEmitter);
        }

        /// <summary>
        /// Resets the effect to a freshly-initialized state.
        /// </summary>
        public void Reset()
        {
            // Restores the identity transform: no translation, no rotation, unit scale.
            this.worldTransform.Translation = Vector2.Zero;
            this.worldTransform.Rotation = 0f;
            this.worldTransform.Scale = Vector2.One;

            foreach (EmitterContext ctx in this.emitters)
            {
                ctx.Reset();
            }
        }

        public IEnumerator<EmitterContext> GetEnumerator()
        {
            return this.emitters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Enables or disables all emitters.
        /// </summary>
        /// <param name="enabled">The enabled value whether emitters are enabled or not.</param>
        public void EnableAllEmitters(bool enabled = true)
        {
            foreach (EmitterContext ctx in this.emitters)
            {
                ctx.Enabled = enabled;
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            foreach (EmitterContext ctx in this.emitters) ctx.Dispose();
            this.emitters.Clear();

            // Unsubscribing keeps the effect asset from holding this context alive after disposal.
            // Effect must have been initialized, or this line throws.
            this.effect.Emitters.CollectionChanged -= this.EffectEmitterCollectionChanged;
        }

        #endregion
    }
}
