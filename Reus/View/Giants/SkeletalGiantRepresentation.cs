/*
 * Drives a giant's on-screen body from its model using a skeleton, a surface position and a
 * composite renderable that the constructor builds. When loaded, it fetches the audio, animation
 * and camera services and replays the model's last animation without a crossfade. It then
 * subscribes to model changes and skeleton events. Skeleton events are routed by type to particle
 * spawns, sounds, named-event callbacks and end callbacks. A weak map ties each started animation
 * instance back to the model's AnimationContext, so callbacks reach whoever asked for the
 * animation. Virtual hooks let subclasses intercept animations, sound events and triggers, and
 * sounds are tracked until they stop or the view unloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Reus.View.Ambassadors;
using Reus.View.Common;
using Reus.View.Components;
using Reus.Model;
using Reus.Model.Giants;
using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Animation.Transitions;
using QuaviBex.Collections;
using QuaviBex.Extensions;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.SkeletalAnimation;
using QuaviBex.Utilities;
using QuaviBex.Audio;

namespace Reus.View.Giants
{
    public class SkeletalGiantRepresentation : GiantRepresentation
    {
        /// <summary>
        /// Set only while OnLoad runs, so that replaying the saved animation snaps into place
        /// instead of crossfading.
        /// </summary>
        private bool deserializing;
        /// <summary>
        /// Holds the sign of the last applied facing. It starts at 0, so the first nonzero
        /// direction always applies a flip.
        /// </summary>
        private int lastDirection;
        protected SurfacePositionComponent surfacePosition;
        protected QuaviBex.Game2D.SkeletonComponent skeleton;
        protected QuaviBex.Game2D.CompositRenderableComponent composit;
        protected MigrationAssetRepresentation migrationAssetRepresentation;
        private QuaviBex.Animation.IAnimationService animationService;
        /// <summary>
        /// Holds the unflipped base scale. The surface component's scale may carry an extra sign
        /// from UpdateSpatialPosition.
        /// </summary>
        private Vector2 scale;
        private QuaviBex.Animation.AnimationController currentController;
        /// <summary>
        /// Lookups in OnEndEvent and OnNamedEvent use this map, and events from instances not found
        /// in it are ignored.
        /// </summary>
        private readonly WeakDictionary<AnimationInstance<QuaviBex.SkeletalAnimation.SkeletonPose>, AnimationContext> animation2AnimationArgs = new WeakDictionary<AnimationInstance<QuaviBex.SkeletalAnimation.SkeletonPose>, AnimationContext>();
        /// <summary>
        /// When true, playback speed is recomputed from the model's velocity, both at start and on
        /// every velocity change.
        /// </summary>
        private bool syncCurrentAnimation;
        protected Reus.View.Common.ICameraController cameraController;
        protected List<SoundEventInstance> activeSoundInstances = new List<SoundEventInstance>();
        /// <summary>
        /// Holds ambassador slots collected in OnLoad, indexed by each ambassador's position in
        /// Model.Ambassadors.
        /// </summary>
        private List<GameObject> ambassadorSprites = new List<GameObject>();

        protected QuaviBex.Audio.AudioManager AudioManager { get; private set; }

        protected bool AllowFlip { get; set; }

        protected Vector2 Scale
        {
            get { return this.scale; }
            // Writes the unflipped value to the surface component. A direction flip is reapplied
            // only when UpdateSpatialPosition sees the direction sign change.
            set 
            { 
                this.scale = value;
                this.surfacePosition.Scale = this.scale;
            }
        }

        public override Layers Layer
        {
            get { return (Layers)this.composit.Layer; }
            protected set { this.composit.Layer = (int)value; }
        }

        public QuaviBex.Game2D.SkeletonComponent Skeleton
        {
            get { return this.skeleton; }
        }

        /// <summary>
        /// The surface position component must exist before the Scale setter runs, because the
        /// setter writes into it. The starting scale works out to 0.2 × 0.75 = 0.15 on both axes.
        /// </summary>
        public SkeletalGiantRepresentation(Giant giant, string skeletonFile, string skeletonName)
            : base(giant)
        {
            this.AllowFlip = true;
            this.Components.AddComponent(this.surfacePosition = new GiantSurfacePositionComponent(0, 0.8f, false, false));
            this.Components.AddComponent(this.skeleton = new GiantSkeletonComponent(skeletonFile, skeletonName));
            this.Components.AddComponent(this.composit = new CompositRenderableComponent((int)Layers.GIANTS)
                { SortMode = CompositRenderableComponent.RenderableSortMode.SortByY });

            this.Scale = new Vector2(0.2f) * 0.75f;
            this.Layer = Layers.GIANTS;

            this.UpdateSpatialPosition();
        }

        /// <summary>
        /// New and old items are each filtered to Ambassador before being handled one at a time.
        /// </summary>
        private void OnGiantAmbassadorsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                e.NewItems.OfType<Ambassador>().Foreach(AddAmbassador);
            }
            if (e.OldItems != null)
            {
                e.OldItems.OfType<Ambassador>().Foreach(RemoveAmbassador);
            }
        }

        /// <summary>
        /// The ambassador's index in the model list picks the matching slot, so ambassadorSprites
        /// must already hold more entries than that index.
        /// </summary>
        private void AddAmbassador(Ambassador ambassador)
        {
            int index = this.Model.Ambassadors.IndexOf(ambassador);
            SkeletalAmbassadorRepresentation ambassadorRepresentation = new SkeletalAmbassadorRepresentation(ambassador, this.Skeleton);
            this.ambassadorSprites[index].Children.Add(ambassadorRepresentation);
        }

        private void RemoveAmbassador(Ambassador obj)
        {
        }

        /// <summary>
        /// Starts an animation of the current instance's speed toward the recalculated target with
        /// SnapshotAndReplace, so it supersedes any speed change still running.
        /// </summary>
        private void OnVelocityChanged(object sender, PropertyChangedEventArgs<GiantProperties> e)
        {
            if (this.syncCurrentAnimation)
            {
                float speed = this.CalculateTargetSpeed();
                animationService.StartAnimation(
                    new SingleTargetAnimation(speed, 0.1f),
                    this.currentController.AnimationInstance.AnimatableSpeed,
                    new QuaviBex.Animation.Transitions.SnapshotAndReplace());
            }
        }

        private void OnPlayAnimation(object sender, PlayAnimationEventArgs e)
        {
            // A subclass returning true takes over completely. Returning false, possibly after
            // renaming e.Name, continues below.
            if (OnPlayAnimation(e))
                return;

            this.syncCurrentAnimation = e.SyncWithVelocity;

            QuaviBex.SkeletalAnimation.SkeletonAnimation animation;
            // An unknown name falls back to Idle, and velocity syncing is turned off for it.
            if (!this.skeleton.Skeleton.Animations.TryGet(e.Name, out animation))
            {
                animation = this.skeleton.Skeleton.Animations["Idle"];
                this.syncCurrentAnimation = false;
            }

            this.currentController = animationService.StartAnimation(
                    animation,
                    this.skeleton.Pose,
                    this.deserializing ?
                    (AnimationTransition)new ReplaceTransition() : 
                    new ReplaceTransition(TimeSpan.FromSeconds(e.CrossFadeDuration)));

            // Starting at GameTime minus StartTime resumes partway through. For example, an
            // animation started at 10 with game time 12.5 begins 2.5 in.
            this.currentController.Time = this.Model.Planet.GameTime - e.StartTime;

            if (this.syncCurrentAnimation)
                this.currentController.Speed = this.CalculateTargetSpeed();

            // Records the context so end and named events from this instance can be reported back.
            this.animation2AnimationArgs.Add((AnimationInstance<QuaviBex.SkeletalAnimation.SkeletonPose>)(object)this.currentController.AnimationInstance, e.Context);
        }

        /// <summary>
        /// Divides the giant's ground speed by the animation's own ground speed. The animation
        /// covers |MovementVector.X × Scale.X / Duration|. For example, 100 × 0.15 / 2 s = 7.5. The
        /// giant covers |Velocity × 2π × SeaLevel|, so with Velocity 0.01 and SeaLevel 500 that is
        /// about 31.4, giving a speed of about 4.19. An animation that barely moves returns 1 to
        /// avoid dividing by near zero.
        /// </summary>
        private float CalculateTargetSpeed()
        {
            var animation = (QuaviBex.SkeletalAnimation.SkeletonAnimation)this.currentController.AnimationInstance.Animation;
            float animationSpeed = (float)Math.Abs(animation.MovementVector.X * this.Scale.X / animation.Duration.TotalSeconds);
            if (Math.Abs(animationSpeed) < 0.001f)
                return 1;
            return (float)(Math.Abs(this.Model.Velocity * 2f * MathHelper.Pi * this.Model.Planet.SeaLevel) / animationSpeed);
        }

        private void OnSkeletonEventTriggered(object sender, TriggerEventArgs e)
        {
            // A hook returning false swallows the event before any dispatch. Otherwise the type
            // checks below run in order and the first match wins.
            if (!OnSkeletalEvent(e.Event))
                return;

            if (e.Event is QuaviBex.SkeletalAnimation.Events.SpawnEffectEvent)
                OnSpawnEffectEvent(e.AnimationInstance, (QuaviBex.SkeletalAnimation.Events.SpawnEffectEvent)e.Event);
            else if (e.Event is QuaviBex.SkeletalAnimation.Events.SoundEvent)
                OnSoundEvent(e.AnimationInstance, (QuaviBex.SkeletalAnimation.Events.SoundEvent)e.Event);
            else if (e.Event is QuaviBex.SkeletalAnimation.Events.NamedEvent)
                OnNamedEvent(e.AnimationInstance, e.Event);
            else if (e.Event is QuaviBex.SkeletalAnimation.Events.EndEvent)
                OnEndEvent(e.AnimationInstance, e.Event);
        }

        private void OnSoundEvent(AnimationInstance<QuaviBex.SkeletalAnimation.SkeletonPose> animationInstance, QuaviBex.SkeletalAnimation.Events.SoundEvent evt)
        {
            // The world transform is computed before the hook, so subclasses receive world
            // coordinates through the parameter named localTransform.
            SrtTransform worldTransform = this.CalculateWorldTransform(evt);

            if (OnPlaySoundEvent(evt, worldTransform))
                return;

            SoundEventInstance instance = this.AudioManager.CreateEvent("GNT_Sounds", evt.EventName);
            instance.Position = new Vector3(worldTransform.Translation, 0);
            this.PlaySoundEvent(instance);
        }

        /// <summary>
        /// The instance is listed and its Stopped handler attached before Play, so a stop that
        /// happens during playback still removes it from the list.
        /// </summary>
        protected void PlaySoundEvent(SoundEventInstance instance)
        {
            this.activeSoundInstances.Add(instance);
            instance.Stopped += OnSoundInstanceStopped;
            instance.Play();
        }

        private void OnSoundInstanceStopped(object sender, EventArgs e)
        {
            var soundInstance = (SoundEventInstance)sender;
            this.activeSoundInstances.Remove(soundInstance);
        }

        /// <summary>
        /// Return true when the sound has been handled, which skips the default event named by the
        /// animation.
        /// </summary>
        protected virtual bool OnPlaySoundEvent(QuaviBex.SkeletalAnimation.Events.SoundEvent evt, QuaviBex.SrtTransform localTransform)
        {
            return false;
        }

        /// <summary>
        /// Return false to drop the event, so no effect, sound, named or end handling happens.
        /// </summary>
        protected virtual bool OnSkeletalEvent(QuaviBex.SkeletalAnimation.Events.IEvent evt)
        {
            return true;
        }

        private void OnSpawnEffectEvent(AnimationInstance<QuaviBex.SkeletalAnimation.SkeletonPose> animationInstance, QuaviBex.SkeletalAnimation.Events.SpawnEffectEvent @event)
        {
            var gameObject = new QuaviBex.Game.GameObject();
            // The particle object removes itself 0.1 s after it runs empty. A layer of zero or
            // less falls back to SPAWNED, and a DisableTime of zero or less means no disable time.
            gameObject.Components.AddComponent(new ParticleSystemComponent(
                @event.Effect,
                @event.Layer > 0 ? @event.Layer : (int)Layers.SPAWNED,
                0) { 
                DestroyOnEmpty = true,
                DestroyOnEmptyAfter = TimeSpan.FromSeconds(0.1),
                DisableTime = @event.DisableTime > 0 ? TimeSpan.FromSeconds(@event.DisableTime) : default(TimeSpan?)
                });

            // A tracked joint attachment follows the joint as it moves. Otherwise the effect is
            // fixed at the transform computed at spawn time.
            if (@event.TrackJoint && @event.IsAttachedToJoint)
            {
                gameObject.Components.AddComponent(new SkeletonJointComponent(this.skeleton, @event.TransformationIndex,
                    new SrtTransform(@event.Position, @event.Scale, @event.Rotation)));
            }
            else
            {
                SrtTransform worldTransform = this.CalculateLocalTransform(@event);
                gameObject.Components.AddComponent(new Spatial2D(worldTransform));
            }
            
            this.Children.Add(gameObject);
        }

        private SrtTransform CalculateWorldTransform(QuaviBex.SkeletalAnimation.Events.SpatialEvent @event)
        {
            SrtTransform localTransform = this.CalculateLocalTransform(@event);
            Vector2 worldScale = localTransform.Scale * surfacePosition.WorldScale;
            float worldRotation = surfacePosition.WorldRotation;
            Vector2 worldPosition = surfacePosition.TransformPoint(localTransform.Translation);
            // Mirrors the angle when the surface scale is flipped. For example, a rotation of 30°
            // with scale (-0.15, 0.15) gives atan2(-0.075, 0.13), which is -30°.
            worldRotation += (float)Math.Atan2((float)Math.Sin(localTransform.Rotation) * surfacePosition.Scale.X, (float)Math.Cos(localTransform.Rotation) * surfacePosition.Scale.Y);
            return new SrtTransform(
                worldPosition,
                worldScale,
                worldRotation);
        }

        private SrtTransform CalculateLocalTransform(QuaviBex.SkeletalAnimation.Events.SpatialEvent @event)
        {
            SrtTransform localTransform = new SrtTransform();
            localTransform.Translation = @event.Position;
            localTransform.Rotation = @event.Rotation;
            localTransform.Scale = @event.Scale;
            // A joint-attached event's offset is combined with that joint's current world
            // transform in the pose. Other events use the raw offset.
            if (@event.IsAttachedToJoint)
            {
                SrtTransform skelTransform = this.skeleton.Pose.GetWorldTransform(@event.TransformationIndex);
                return localTransform * skelTransform;
            }
            else
                return localTransform;
        }

        private void OnEndEvent(AnimationInstance<QuaviBex.SkeletalAnimation.SkeletonPose> animationInstance, QuaviBex.SkeletalAnimation.Events.IEvent evt)
        {
            AnimationContext ctx;
            if (!this.animation2AnimationArgs.TryGetValue(animationInstance, out ctx))
                return;

            var animation = (QuaviBex.SkeletalAnimation.SkeletonAnimation)animationInstance.Animation;

            // The animation's Loop flag is passed along so listeners can tell whether it will
            // repeat.
            ctx.OnAnimationEnded(new AnimationEndEventArgs(animation.Loop));
        }

        private void OnNamedEvent(AnimationInstance<QuaviBex.SkeletalAnimation.SkeletonPose> animationInstance, QuaviBex.SkeletalAnimation.Events.IEvent evt)
        {
            AnimationContext ctx;
            if (!this.animation2AnimationArgs.TryGetValue(animationInstance, out ctx))
                return;

            ctx.OnNamedEvent(new NamedEventArgs(evt.Name));
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            // Services are fetched before the replay because OnPlayAnimation needs
            // animationService.
            this.deserializing = true;

            this.AudioManager = this.Environment.Services.GetService<QuaviBex.Audio.AudioManager>();
            this.animationService = this.Environment.Services.GetService<QuaviBex.Animation.IAnimationService>();
            this.cameraController = this.Environment.Services.GetService<Reus.View.Common.ICameraController>();

            string animationName = this.Model.Animation.CurrentAnimation;
            if (!string.IsNullOrEmpty(animationName))
            {
                // Replays the stored event, so the deserializing flag makes it snap into place,
                // and its StartTime places it mid-animation.
                this.OnPlayAnimation(this, this.Model.Animation.LastAnimationEvent);
            }

            this.skeleton.Pose.EventTriggered += OnSkeletonEventTriggered;
            this.Model.PropertyChanged[GiantProperties.Position] += OnPositionChanged;
            this.Model.PropertyChanged[GiantProperties.Direction] += OnDirectionChanged;
            this.Model.PropertyChanged[GiantProperties.Velocity] += OnVelocityChanged;
            this.Model.PropertyChanged[GiantProperties.MigrationAsset] += OnMigrationAssetChanged;
            this.Model.Animation.PlayAnimation += OnPlayAnimation;

            // Runs the change handler with a null argument to build the representation for an
            // asset already present. The handler does not read its event argument.
            if (this.Model.MigrationAsset != null)
                OnMigrationAssetChanged(this, null);

            // Iterates over a snapshot because slot children are destroyed and re-added inside the
            // loop.
            foreach (var child in this.Skeleton.Owner.Children.ToArray())
            {
                StaticSpriteComponent sprite = child.Components.FindComponent<StaticSpriteComponent>();
                if (sprite != null)
                {
                    // Alpha hit testing is turned on for every static sprite child, not only
                    // ambassador slots.
                    sprite.IsAlphaHitTestEnabled = true;
                    if (sprite.TextureName.Contains("ambassador_test"))
                    {
                        // The sprite is swapped for an empty composite renderable, and the child
                        // is added back to the owner so it can parent ambassador representations.
                        child.Destroy();
                        child.Components.AddComponent(new CompositRenderableComponent(sprite.Layer));//make GameObject renderable
                        child.Components.RemoveComponent(sprite);
                        this.Skeleton.Owner.Children.Add(child);
                        this.ambassadorSprites.Add(child);
                    }
                }
            }

            // Slots must be collected above before this, because AddAmbassador indexes into them.
            this.Model.Ambassadors.Foreach(AddAmbassador);
            this.Model.Ambassadors.CollectionChanged += OnGiantAmbassadorsChanged;

            this.deserializing = false;
        }

        private void OnMigrationAssetChanged(object sender, PropertyChangedEventArgs<GiantProperties> e)
        {
            if (this.migrationAssetRepresentation != null)
            {
                // The old representation is notified and dropped before any new one is created, so
                // at most one exists at a time.
                this.migrationAssetRepresentation.OnMigrationAssetRemoved();
                this.migrationAssetRepresentation = null;
            }

            if (this.Model.MigrationAsset != null)
            {
                this.migrationAssetRepresentation = new MigrationAssetRepresentation(this, this.Model.MigrationAsset);
                this.Children.Add(this.migrationAssetRepresentation);
            }
        }

        protected override void OnUnload()
        {
            this.Model.PropertyChanged[GiantProperties.Position] -= OnPositionChanged;
            this.Model.PropertyChanged[GiantProperties.Direction] -= OnDirectionChanged;
            this.Model.PropertyChanged[GiantProperties.Velocity] -= OnVelocityChanged;
            this.Model.Animation.PlayAnimation -= OnPlayAnimation;
            this.Model.Ambassadors.CollectionChanged -= OnGiantAmbassadorsChanged;

            // Stopped is detached before Stop so OnSoundInstanceStopped cannot remove items from
            // the list during this loop.
            foreach (var instance in this.activeSoundInstances)
            {
                instance.Stopped -= this.OnSoundInstanceStopped;
                if (instance.IsPlaying)
                {
                    instance.Stop();
                }
            }
            this.activeSoundInstances.Clear();

            base.OnUnload();
        }

        private void OnPositionChanged(object sender, PropertyChangedEventArgs<GiantProperties> e)
        {
            UpdateSpatialPosition();
        }

        private void OnDirectionChanged(object sender, PropertyChangedEventArgs<GiantProperties> e)
        {
            UpdateSpatialPosition();
        }

        private void UpdateSpatialPosition()
        {
            this.surfacePosition.HorizontalPosition = this.Model.Position;

            // A zero direction keeps the current facing. Only a change of sign flips the giant.
            if (Math.Sign(this.Model.Direction) != 0)
            {
                if (Math.Sign(this.lastDirection) != Math.Sign(this.Model.Direction))
                {
                    // Flip the giant

                    if (this.AllowFlip)
                    {
                        // lastDirection is updated only when flipping is allowed. For example,
                        // going from 0 to a direction of -3 sets the surface scale to (-1, 1) ×
                        // Scale = (-0.15, 0.15).
                        this.surfacePosition.Scale = new Vector2(this.lastDirection = Math.Sign(this.Model.Direction), 1.0f) * Scale;
                    }
                }
            }
        }

        public override bool HitTest(Vector2 worldPosition)
        {
            // Hit testing is delegated entirely to the skeleton component.
            return skeleton.HitTest(worldPosition);
        }

        public int GetSpriteAt(Vector2 worldPosition)
        {
            return Skeleton.GetSpriteAt(worldPosition, 0.9f, false);
        }

        /// <summary>
        /// Return true to handle the animation request yourself. Return false to let the base play
        /// e.Name, which may have been changed.
        /// </summary>
        protected virtual bool OnPlayAnimation(PlayAnimationEventArgs e)
        {
            return false;
        }

        protected override void OnTriggered(string name)
        {
            // Only this trigger name is handled here, playing a tracked, positioned sound. Every
            // other name goes to the base class.
            if (name == "StartOceanFlatlandSound") //ocean giant
            {
                var instance = this.AudioManager.CreateEvent("GNT_Sounds", "Giants/OceanGiant/Remove_Mountain");
                instance.Position = new Vector3(this.Skeleton.Transform.WorldPosition, 0);
                this.PlaySoundEvent(instance);
            }
            else
            {
                base.OnTriggered(name);
            }
        }
    }
}
