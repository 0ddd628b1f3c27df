/*
 * Hosts a particle effect on a game object, simulates it each frame and draws it. The effect is
 * either supplied to the constructor or loaded by name through content. On load the component
 * registers for rendering and for updates. Rendering goes through a composite renderable on the
 * owner or its parent, or else directly through the render manager. Updates go through a
 * ParticleUpdateManager that all components share through the environment services. Update applies
 * the owner's world transform, handles a delayed start and an optional disable time, and returns
 * false once the effect has stayed empty long enough. Unload undoes both registrations and
 * disposes the effect context.
 */
#region using

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Game;
using QuaviBex.Content;
using QuaviBex.Particles;
using QuaviBex.Graphics;
using QuaviBex.Collections;
using QuaviBex.Extensions;
using QuaviBex.Game2D.Particles;
using QuaviBex;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace QuaviBex.Game2D
{
    public class ParticleSystemComponent : GameComponent2D, IRenderable2D
    {
        /// <summary>
        /// Start offset in seconds from the constructor. A negative value delays the effect until
        /// Update has counted it up past zero. A positive value is simulated ahead in one step at
        /// load.
        /// </summary>
        private float startTime;

        private CompositRenderableComponent composit;

        /// <summary>
        /// Handles from the update manager and the render target. Null means not registered, and
        /// unload checks them before removing anything.
        /// </summary>
        private uint? particleUpdateEntry;
        private uint? renderEntry;

        private AssetHandle<ParticleEffect> particleEffect;

        /// <summary>
        /// Effect passed to the constructor. LoadContent uses it once and clears it, so a later
        /// reload goes by EffectName.
        /// </summary>
        private ParticleEffect initialEffect;

        private ParticleEffect loadedEffect;

        private InternalEffectContext effectContext;

        private ITransformProvider transformProvider;

        /// <summary>
        /// The tint is stored on the owner through this metadata, with white as the default, rather
        /// than in a field here.
        /// </summary>
        public static readonly GamePropertyMetadata<Color> TintColorPropertyMeta =
            GamePropertyDatabase.CreateProperty("Tint Color", "Appearance", "The overal tint color of this instance.", Color.White);
       
        private ParticleUpdateManager updateManager;

        private bool enabled;

        public Color TintColor
        {
            get
            {
                return Owner.GetValue(TintColorPropertyMeta);
            }
            set
            {
                Owner.SetValue(TintColorPropertyMeta, value);
            }
        }

        public bool DestroyOnEmpty { get; set; }

        /// <summary>
        /// The particle system will only be destroyed, if
        /// no more particles are alive and this time has passed, since 
        /// the last particle on the frame before still was alive.
        /// </summary>
        public TimeSpan DestroyOnEmptyAfter { get; set; }

        /// <summary>
        /// The amount of time after spawn, the system should be disabled.
        /// </summary>
        public TimeSpan? DisableTime { get; set; }

        string effectName;

        /// <summary>
        /// Gets or sets the name of this particle effect.
        /// </summary>
        public string EffectName 
        { 
            get { return effectName; } 
            set
            {
                // An equal name causes no reload. Once the component is loaded, a different name
                // reloads content at once.
                if (effectName == value)
                    return;

                effectName = value;
                if (this.IsLoaded)
                {
                    this.LoadContent();
                }
            } 
        }

        /// <summary>
        /// Gets the particle effect.
        /// </summary>
        /// <value>The particle effect.</value>
        public ParticleEffect Effect { get { return this.particleEffect != null ? this.particleEffect.Asset : this.loadedEffect; } }

        #region lifecycle

        protected override void OnLoad()
        {
            // Load content
            LoadContent();

            //Add to render list                
            AddToRenderList();

            // The first component to load creates the shared update manager and registers it, and
            // every later component reuses it.
            if (!Owner.Environment.Services.HasService(typeof(ParticleUpdateManager)))
            {
                updateManager = new ParticleUpdateManager(Ticker);
                Owner.Environment.Services.AddService(updateManager);
            }
            else
            {
                updateManager = Owner.Environment.Services.GetService<ParticleUpdateManager>();
            }
            // Add to update list
            particleUpdateEntry = updateManager.Add(this);


            // Waits 1.5 times the longest emission interval before removal. For example, the
            // lowest emission rate of 2 per second gives 0.5 s times 1.5, which is 0.75 s.
            // Emitters with an emission rate of zero never emit and are skipped.
            DestroyOnEmptyAfter = TimeSpan.FromSeconds(effectContext.Where(e => e.Emitter.EmissionRate > 0).Select(e => (1.0f / e.Emitter.EmissionRate)).DefaultIfEmpty(0f).Max() * 1.5f);
            // These are assigned on every load, so they override any values set before loading.
            // When no emitter has a positive rate, the wait is zero and removal happens on the
            // first empty frame.
            DestroyOnEmpty = true;
        }

        private void AddToRenderList()
        {
            // A composite on the owner wins over one on the parent. The assignment inside the
            // condition keeps whichever composite was found in composit, so removal goes back to
            // the same place. Only the composite case follows parent changes.
            if ((this.composit = Owner.Components.FindComponent<CompositRenderableComponent>()) != null
                    || ((Owner.Parent != null) && (this.composit = Owner.Parent.Components.FindComponent<CompositRenderableComponent>()) != null))
            {
                this.renderEntry = this.composit.Add(this);
                Owner.ParentChanged += this.OnParentChanged;
            }
            else
            {
                this.renderEntry = RenderManager.RegisterRenderable(this);
            }
        }

        private void RemoveFromRenderList()
        {
            // The entry is removed from the same target that issued it, which composit records.
            if (this.renderEntry != null)
            {
                if (this.composit != null)
                {
                    this.composit.Remove(this.renderEntry.Value);
                }
                else
                {
                    RenderManager.RemoveRenderable(this.renderEntry.Value);
                }

                this.renderEntry = null;
            }

            if (this.composit != null)
            {
                Owner.ParentChanged -= this.OnParentChanged;
                this.composit = null;
            }
        }

        /// <summary>
        /// Re-registering on a parent change moves the component to the new parent's composite, or
        /// to the render manager if that parent has none.
        /// </summary>
        private void OnParentChanged(object sender, EventArgs e)
        {
            RemoveFromRenderList();
            AddToRenderList();
        }



        protected override void OnUnload()
        {
            RemoveFromRenderList();

            // Emitters are switched off while the context still exists, before it is disposed
            // below.
            IsEnabled = false;

            // Remove updating
            if (particleUpdateEntry != null)
            {
                updateManager.Remove(particleUpdateEntry.Value);
                particleUpdateEntry = null;
            }

            if (this.effectContext != null)
            {
                this.effectContext.Dispose();
                this.effectContext = null;
            }
        }


        /// <summary>
        /// The constructor's effect takes priority, and EffectName is used only without one. With
        /// neither, no context is created and Render draws nothing.
        /// </summary>
        private void LoadContent()
        {
            ParticleEffect effect = null;

            if (this.initialEffect != null)
            {
                effect = this.initialEffect;
                this.initialEffect = null;
            }
            else if (!string.IsNullOrEmpty(EffectName))
            {
                this.particleEffect = Content.LoadSwapable<ParticleEffect>(EffectName);
                effect = this.particleEffect.Asset;
            }

            if (effect != null)
            {
                this.loadedEffect = effect;

                // Create effect context
                this.effectContext = new InternalEffectContext(Content);
                this.effectContext.Initialize(effect);

                // Start effect (Enabled or not)
                this.effectContext.EnableAllEmitters(this.enabled);

                // If effect is delayed, pre bake it.
                if (this.startTime > 0)
                {
                    // Pre-bakes the delay in a single step. For example, a startTime of 1 runs one
                    // one-second update before the first frame.
                    this.effectContext.Update(this.startTime);
                }
            }
        }

        public void Render(ISceneCamera2D camera)
        {
            if (this.effectContext != null)
            {
                // Fire beforerender event
                OnBeforeRender(EventArgs.Empty);

                // Call effect context draw
                this.effectContext.Draw(RenderManager, TintColor.ToVector4(), this.transformProvider.WorldDepth, transformProvider.ApplyParallax);
            }
        }

        #endregion

        #region IRenderable2D implementation

        public int Layer { get; set; }
        /// <summary>
        /// World depth is packed into Z alongside the 2D world position.
        /// </summary>
        public Vector3 Position { get { return new Vector3(transformProvider.WorldPosition, transformProvider.WorldDepth); } }

        public float Angle { get { return transformProvider.WorldAngle; } }

        public bool Visible { get; set; }

        public event EventHandler BeforeRender;
        protected void OnBeforeRender(EventArgs e)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // handler list.
            EventHandler handler = this.BeforeRender;
            if (handler != null)
                handler(this, e);
        }


        #endregion

        public bool IsEnabled
        {
            get
            {
                return this.enabled;
            }
            set
            {
                // Before a context exists, the stored value still counts, because LoadContent
                // applies it when it creates the context.
                if (this.enabled == value)
                    return;

                this.enabled = value;

                if (this.effectContext != null)
                {
                    this.effectContext.EnableAllEmitters(this.enabled);
                }
            }
        }

        /// <summary>
        /// Time that has passed with no particles and no emitter able to fire. Any frame with
        /// activity resets it to zero.
        /// </summary>
        private TimeSpan timeWithoutParticles;
        /// <summary>
        /// Game time at which simulation actually began. It is set once, on the first frame past
        /// any start delay.
        /// </summary>
        private TimeSpan? spawnTime;
        /// <summary>
        /// Simulates the effect for the elapsed time.
        /// </summary>
        /// <param name="gameTime">Current time</param>
        /// <returns>Returns false, if the effect should be deleted. (#particles==0 and life==0)</returns>
        internal bool Update(GameTime gameTime)
        {
            TimeSpan elapsed = gameTime.ElapsedGameTime;

            // before effect should begin.
            if (this.startTime < 0)
            {
                // The frame time is added to the negative offset. For example, with -0.01 and a
                // 0.016 s frame, startTime becomes 0.006. Only those 0.006 s are then simulated,
                // and startTime stays positive, so this branch never runs again.
                this.startTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (this.startTime < 0)
                    return true;

                elapsed = TimeSpan.FromSeconds(startTime);
            }

            this.effectContext.WorldTransform.Translation = transformProvider.WorldPosition;
            this.effectContext.WorldTransform.Scale = transformProvider.WorldScale;
            this.effectContext.WorldTransform.Rotation = transformProvider.WorldRotation;

            if (!this.spawnTime.HasValue)
            {
                // Backs out the part of this frame that was simulated. For example, a total time
                // of 10 s with 0.006 s elapsed gives a spawn time of 9.994 s.
                this.spawnTime = gameTime.TotalGameTime - elapsed;
            }

            if (this.DisableTime != null)
            {
                // With a DisableTime of 2 s and a spawn time of 9.994 s, emitters are switched off
                // on every frame after 11.994 s. This overrides IsEnabled from then on.
                if (this.spawnTime.Value + DisableTime.Value < gameTime.TotalGameTime)
                {
                    this.effectContext.EnableAllEmitters(false);
                }
            }

            // Update effect anyway. Even when the main emitter is disabled. (Number of particles constraint may result in reevaluation and getting a new state
            this.effectContext.Update((float)elapsed.TotalSeconds);
            this.effectContext.CalculateRenderTransforms();

            int count = effectContext.NumParticles;
            // The effect counts as empty only when no particles are alive and every enabled
            // emitter's trigger has stopped for good.
            if (count == 0 && !effectContext.Any(e => e.Enabled && !e.Trigger.StoppedForever))
            {
                // no more particles and no emitter is enabled.
                // Only delete if wait timeover
                if (DestroyOnEmpty && timeWithoutParticles >= DestroyOnEmptyAfter)
                {
                    return false;
                }

                // Increment non particle time
                timeWithoutParticles += elapsed;
            }
            else
            {
                // Reset counter
                timeWithoutParticles = TimeSpan.Zero;
            }

            return true; // effect should stay alive
        }

        #region constructors

        public ParticleSystemComponent(string name, int layer = 0, float startTime = 0f)
        {            
            this.startTime = startTime;
            EffectName = name;
            Visible = true;
            Layer = layer;

            this.enabled = true; // default
        }

        /// <summary>
        /// The given instance is kept as initialEffect, so the first load uses it directly instead
        /// of loading by name.
        /// </summary>
        public ParticleSystemComponent(ParticleEffect effect, int layer = 0, float startTime = 0)
        {           
            this.startTime = startTime;
            EffectName = effect.Name;
            Visible = true;
            Layer = layer;

            this.enabled = true; // default

            this.initialEffect = effect;
        }

        #endregion

        protected internal override void AfterLoad()
        {
            base.AfterLoad();

            // Render, Position, Angle and Update all read this provider. It is found only after
            // the owner's components are loaded.
            this.transformProvider = this.Owner.Components.FindComponent<ITransformProvider>();
        }


        #region IRenderable2D Members


        public bool InViewFrustrum { get; private set; }

        public void CullAndLod(ISceneCamera2D camera)
        {
            // Culling ignores the camera: the effect counts as in view whenever any particle is
            // alive.
            this.InViewFrustrum = this.effectContext != null
                && this.effectContext.NumParticles > 0;
        }

        public void PreCull(ISceneCamera2D camera) { }

        public void PreRender(ISceneCamera2D camera) { }
        #endregion
    }
}
