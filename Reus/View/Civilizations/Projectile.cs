/*
 * Flies a projectile sprite along a planet surface from a start to an end location, rising in an
 * arc whose height grows with the distance. It can also lodge the projectile in a targeted giant.
 * The projectile object holds the surface position, and a child object holds the sprite and its
 * own Spatial2D, which is rotated to follow the flight. UpdateLocation, called from outside each
 * frame, advances the flight in fixed steps against the planet's game time. It returns true once
 * the flight ends, either at the target or on a hit, after which the owner destroys the
 * projectile.
 */
namespace Reus.View.Civilizations
{
    using System;
    using Reus.View.Components;
    using Microsoft.Xna.Framework;
    using Reus.Model;
    using Reus.Model.Giants;
    using Reus.View.Giants;
    using QuaviBex;
    using QuaviBex.Audio;
    using QuaviBex.Game;
    using QuaviBex.Game2D;

    /// <summary>
    /// Represents a projectile that can be thrown and travels milliseconds.
    /// </summary>
    internal class Projectile : GameObject2D
    {
        #region Fields

        /// <summary>
        /// Arc scale: 15 times the patch count times the planet distance between the adjusted
        /// endpoints.
        /// </summary>
        private readonly float distance;

        /// <summary>
        /// Total flight time. Progress is the elapsed ticks divided by its ticks.
        /// </summary>
        private readonly TimeSpan duration;

        /// <summary>
        /// Planet game time at creation, the zero point for progress.
        /// </summary>
        private readonly TimeSpan startTime;

        private readonly Vector2 startLocation;

        /// <summary>
        /// May differ from the end passed in; see the X adjustment in the constructor.
        /// </summary>
        private readonly Vector2 endLocation;

        private readonly SurfacePositionComponent positionComponent;

        /// <summary>
        /// Transform of the child sprite object. Its world position drives the heading, the giant
        /// hit test and where a stuck copy is placed.
        /// </summary>
        private readonly Spatial2D spearPositionComponent;

        private readonly TextureAtlasSpriteComponent textureAtlasComponent;

        private readonly IGiantService giantService;

        private readonly ProjectileType type;

        private readonly Planet planet;

        private readonly Giant giant;

        /// <summary>
        /// Point on the straight line between the endpoints, without the arc height.
        /// </summary>
        private Vector2 location;

        private float fadeAlarm;

        /// <summary>
        /// The sprite copy left on the giant after a hit; null until then.
        /// </summary>
        private GameObject projectileStuckInGiant;

        /// <summary>
        /// Fraction of the flight done. It is not clamped, so the last step can take it past 1.
        /// </summary>
        private float progress;

        private bool stuck;

        /// <summary>
        /// Game time up to which fixed steps have run. After each update it trails planet time by
        /// at most one step.
        /// </summary>
        private TimeSpan currentTime;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Projectile"/> class.
        /// </summary>
        /// <param name="planet">The planet.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <param name="environment">The environment.</param>
        /// <param name="secondsToFly">The seconds to fly.</param>
        /// <param name="giant">The giant that is targeted.</param>
        /// <param name="type">The type of the projectile.</param>
        public Projectile(Planet planet, Vector2 start, Vector2 end, GameEnvironment environment, TimeSpan secondsToFly, Giant giant, ProjectileType type)
        {
            this.giant = giant;
            this.planet = planet;
            this.type = type;
            this.giantService = environment.Services.GetService<IGiantService>();
            this.duration = secondsToFly;
            this.currentTime = this.startTime = planet.GameTime;
            this.startLocation = start;
            this.endLocation = end;
            this.location = this.startLocation;

            // When the endpoints are more than 0.5 apart in X, the end moves one whole unit toward
            // the start. Example: start 0.9, end 0.1 gives diff -0.8, so the end becomes 1.1 and
            // the lerp spans only 0.2.
            float diff = this.endLocation.X - this.startLocation.X;
            if(Math.Abs(diff) > 0.5f)
            {
                this.endLocation = new Vector2(this.endLocation.X - Math.Sign(diff), this.endLocation.Y);
                diff -= Math.Sign(diff);
            }

            #region ProjectileObject
            this.positionComponent = new SurfacePositionComponent(startLocation.X, startLocation.Y, true, 1f);
            this.Components.AddComponent(positionComponent);

            var projectileObject = new GameObject();

            // The sprite name is the enum member's name, e.g. Spear, looked up in the villagers
            // atlas.
            this.textureAtlasComponent = new TextureAtlasSpriteComponent(
                "Textures/Villagers/Villagers", type.ToString(), 2500);
            projectileObject.Components.AddComponent(textureAtlasComponent);
            projectileObject.Components.AddComponent(this.spearPositionComponent = new Spatial2D());
            this.Children.Add(projectileObject);
            #endregion
            // Computed after the end adjustment, so it measures the path actually flown.
            this.distance = 15 * planet.PlanetPatchCount * planet.Distance(this.startLocation, this.endLocation);

            // This sprite is a bit too high res
            this.positionComponent.Scale = new Vector2(1f / 9f);

            this.fadeAlarm = 10f;

            this.stuck = false;
            this.projectileStuckInGiant = null;
        }

        #endregion

        #region Enums

        /// <summary>
        /// The kinds of projectiles.
        /// </summary>
        public enum ProjectileType
        {
            /// <summary>
            /// Each member name is also the sprite name in the villagers atlas, so a renamed member
            /// needs a sprite of the same name.
            /// </summary>
            Spear = 0,
            Pitchfork = 1,
            Bullet = 2,
            Stone = 3,
            Giant = 4,
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public ProjectileType Type
        {
            get
            {
                return this.type;
            }
        }

        /// <summary>
        /// Gets the position.
        /// </summary>
        /// <value>The position.</value>
        public Vector2 Position
        {
            get
            {
                // Point on the line between the endpoints; the arc height is held separately as
                // vertical displacement.
                return this.location;
            }
        }

        /// <summary>
        /// Gets a <see cref="Vector2"/> representing the location of this <see cref="GameObject2D"/> in world coordinates.
        /// </summary>
        /// <value>A <see cref="Vector2"/> representing the location of this <see cref="GameObject2D"/> in world coordinates.</value>
        public Vector2 WorldPosition
        {
            get { return this.positionComponent.WorldPosition; }
        }

        #endregion

        #region Methods

        protected override void OnLoad()
        {
            base.OnLoad();

            var audioManager = this.Environment.Services.GetService<AudioManager>();
            // Fired once at load from the launch point: the rifle event for bullets, the spear
            // event for every other type.
            audioManager.PlayEventFireAndForget3D("GNT_Sounds", Type == ProjectileType.Bullet? "Fighting/Rifles" : "Fighting/Spear", new Vector3(this.WorldPosition, 0f), Vector3.Zero, 1.0f);
        }

        /// <summary>
        /// Updates the location.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        /// <returns>return true if the action are done.</returns>
        public bool UpdateLocation(GameTime gameTime)
        {
            // A fixed 10 ms step, timed by the planet's game time, keeps the path, the heading and
            // the per-step hit chance the same at any frame rate.
            TimeSpan step = TimeSpan.FromSeconds(0.01);

            // run updates in a fixed time step
            while(this.currentTime + step < this.planet.GameTime)
            {
                this.currentTime += step;
                // Example: in a 2 s flight, after 150 steps 1.5 s have passed, so progress is
                // 0.75.
                this.progress = (float)((double)(this.currentTime - this.startTime).Ticks / (double)this.duration.Ticks);

                // Reading the sprite's world position before and after the move gives this step's
                // motion, used for the heading.
                var lastLocation = this.spearPositionComponent.WorldPosition;
                this.location = Vector2.Lerp(this.startLocation, this.endLocation, this.progress);
                this.positionComponent.HorizontalPosition = this.location.X;
                this.positionComponent.VerticalPosition = this.location.Y;
                // The sine keeps the height at 4 at both ends and raises it to 4 plus a third of
                // distance at mid flight.
                this.positionComponent.VerticalDisplacement = 4 + (this.distance / 3 * (float)Math.Sin(this.progress * Math.PI));
                var delta = this.spearPositionComponent.WorldPosition - lastLocation;
                // The direction of the last step's motion, plus -2π times X, which is one full
                // turn per unit of X.
                this.spearPositionComponent.Rotation = -2f * (float)Math.PI * this.location.X + (float)Math.Atan2(delta.Y, delta.X);

                // If these two don't exist, continue as before
                if(this.giant != null)
                {
                    // Looks up whichever giant is at the projectile's world position. Only the
                    // targeted giant counts as a hit.
                    GiantRepresentation giantRepresentation = this.giantService.GetGiantAt(this.positionComponent.WorldPosition);

                    // After the first 20% of the flight, each step over that giant hits with a 30%
                    // chance, so a projectile may also pass through it.
                    if(giantRepresentation != null && giantRepresentation.Model == this.giant && progress > 0.2 &&
                        RandomHelper.NextDouble(0, 1) < 0.3f)
                    {
                        if(!(giantRepresentation is SkeletalGiantRepresentation))
                        {
                            // A hit on a giant without a skeleton ends the flight with nothing
                            // attached.
                            return true;
                        }

                        var skeletalGiant = (SkeletalGiantRepresentation)giantRepresentation;

                        int spriteIndex = skeletalGiant.Skeleton.GetSpriteAt(this.spearPositionComponent.WorldPosition, 0.1f, true);

                        if(spriteIndex < 0)
                        {
                            // When no giant sprite is found at the spear, the flight still ends,
                            // with nothing attached.
                            return true;
                        }

                        int jointIndex = skeletalGiant.Skeleton.Skeleton.Sprites.GetJoint(spriteIndex);

                        // The flying sprite is only hidden here; the projectile itself is
                        // destroyed by its manager once true is returned.
                        this.textureAtlasComponent.Visible = false;

                        this.projectileStuckInGiant = new GameObject();
                        // The copy uses the hit sprite's render order to draw in that sprite's
                        // place among the giant's sprites.
                        this.projectileStuckInGiant.Components.AddComponent(new TextureAtlasSpriteComponent(
                            "Textures/Villagers/Villagers",
                            this.textureAtlasComponent.SpriteName,
                            skeletalGiant.Skeleton.Skeleton.Sprites.GetRenderOrder(spriteIndex)));

                        var jointComponent = new SkeletonJointComponent(skeletalGiant.Skeleton, jointIndex);
                        this.projectileStuckInGiant.Components.AddComponent(jointComponent);
                        // The copy stays fully visible for 14 s, then fades its tint to
                        // transparent over 1 s and destroys itself.
                        this.projectileStuckInGiant.Components.AddComponent(new FadeAfterDuration(14f, 1f));

                        var skeletonTransform = skeletalGiant.Skeleton.Transform;
                        // Conversion in two stages: world into skeleton space through its inverse
                        // world transform, then into the joint's own frame below, so the copy
                        // starts where the spear was at impact.
                        var position = Vector2.Transform(
                            this.spearPositionComponent.WorldPosition,
                            skeletonTransform.InverseWorldTransform);
                        // Scale and rotation are made relative to the skeleton in the same way, by
                        // dividing and by subtracting.
                        var scale = this.spearPositionComponent.WorldScale / skeletonTransform.WorldScale;
                        var rotation = this.spearPositionComponent.WorldRotation - skeletonTransform.WorldRotation;
                        var lt = skeletalGiant.Skeleton.Pose.GetWorldTransform(jointIndex);

                        // Calculate the new position, scale and rotation in the joint's frame of reference
                        jointComponent.Position = Vector2.Transform(position, lt.InverseTransform);
                        jointComponent.Rotation = rotation - lt.Rotation + RandomHelper.Variation(0f, 0.5f);
                        jointComponent.Scale = scale / lt.Scale;

                        // Attaches the projectile to the giant
                        skeletalGiant.Children.Add(this.projectileStuckInGiant);

                        // Only rock, swamp and ocean giants get an impact effect; other giant
                        // types get none.
                        switch(this.giant.Type)
                        {
                            case GiantType.Rock:
                                AttachPfx("giantimpact_rock");
                                break;
                            case GiantType.Swamp:
                                AttachPfx("giantimpact_swamp");
                                break;
                            case GiantType.Ocean:
                                AttachPfx("giantimpact_ocean");
                                break;
                        }

                        return true;
                    }
                }                
            }
            // Also reached when no step ran during this call; progress then keeps its previous
            // value.
            return this.progress >= 1;
        }

        /// <summary>
        /// The effect is not made a child. It is initialized straight into the environment at the
        /// spear's current world position with scale 0.6, so it stays where it was placed.
        /// </summary>
        public void AttachPfx(string pfx)
        {
            var effects = new GameObject();
            effects.Components.AddComponent(new Spatial2D(this.spearPositionComponent.WorldPosition));
            effects.SetValue(Spatial2D.ScalePropertyMeta, new Vector2(0.6f));
            effects.Components.AddComponent(
                new ParticleSystemComponent("Particles/Particles/" + pfx, 500, 0f));

            effects.Initialize(this.Environment);
        }
        #endregion
    }
}
