/*
 * Moves a game object on each synchronous tick by integrating its linear and angular velocity into
 * its Spatial2D, and reports collisions along the way. The two velocities are per-object game
 * properties, fetched from the owner in OnAttached. OnLoad registers with the ticker and OnUnload
 * removes that entry. AfterLoad caches the required Spatial2D and the optional CollisionComponent.
 * Each Tick runs the collision test first, using the move about to be made, and then updates
 * position and rotation, so a hit raises OnCollision without stopping the movement.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using QuaviBex.Collections;
using QuaviBex.Collision;
using QuaviBex.Game2D;
using Microsoft.Xna.Framework;

namespace QuaviBex.Game
{
    public class PhysicsComponent : GameComponent2D, ISynchronousTickable
    {
        /// <summary>
        /// Shared metadata only; each owner gets its own property value, which defaults to zero.
        /// </summary>
        private static GamePropertyMetadata<Vector2> linearVelocityMeta =
            GamePropertyDatabase.CreateProperty<Vector2>("LinearVelocity",
                                              "Behavior",
                                              "",
                                               Vector2.Zero
                                             );
        private static GamePropertyMetadata<float> angularVelocityMeta =
            GamePropertyDatabase.CreateProperty<float>("AngularVelocity",
                                              "Behavior",
                                              "",
                                               0f
                                             );

        public event EventHandler<CollisionEventArgs> OnCollision;

        private GameProperty<Vector2> linearVelocity;
        private GameProperty<float> angularVelocity;



        private IndexedListNode<ISynchronousTickable> tickerEntry;

        private Spatial2D spatial;
        /// <summary>
        /// The object's spatial component.
        /// </summary>
        [Browsable(false)]
        public Spatial2D Spatial
        {
            get { return spatial; }
        }

        private CollisionComponent collision;
        /// <summary>
        /// The collision component of the object, or null of no collision component exists.
        /// </summary>
        [Browsable(false)]
        public CollisionComponent Collision
        {
            get { return collision; }
        }        

        /// <summary>
        /// The object's linear velocity, in units per second.
        /// </summary>
        public Vector2 LinearVelocity 
        {
            get { return linearVelocity.Value; }
            set { linearVelocity.Value = value; }
        }     

        /// <summary>
        /// The object's angular velocity, in radians per second.
        /// </summary>
        public float AngularVelocity
        {
            get { return angularVelocity.Value; }
            set { angularVelocity.Value = value; }
        }

        protected override void OnAttached()
        {
            linearVelocity = Owner.Properties.Get(linearVelocityMeta);
            angularVelocity = Owner.Properties.Get(angularVelocityMeta);
        }

        protected override void OnLoad()
        {
            tickerEntry = Ticker.RegisterTickable(this);
        }

        protected override void OnUnload()
        {            
            tickerEntry.Remove();
        }

        protected internal override void AfterLoad()
        {
            spatial = Owner.Components.FindComponent<Spatial2D>();
            // Loading fails outright here, because Tick writes to the spatial every frame without
            // a null check.
            if (spatial == null)
                throw new Exception("A PhysicsComponent requires that a Spatial2D component is also attached to the object.");

            collision = Owner.Components.FindComponent<CollisionComponent>();
        }

        /// <summary>
        /// Tick the physics simulation.
        /// </summary>
        public void Tick(GameTime gameTime)
        {            
            // Velocities are per second, so they are scaled by this frame's elapsed seconds.
            var timeDelta = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (Collision != null)
                HandleCollisions(timeDelta);

            Spatial.Position += (LinearVelocity * timeDelta);
            // C# % keeps the sign of the dividend, so rotation stays within (-2π, 2π). For
            // example, 6.2 + 1 × 0.1 = 6.3 wraps to about 0.017, while negative angles stay
            // negative.
            Spatial.Rotation = (Spatial.Rotation + AngularVelocity * timeDelta) % MathHelper.TwoPi;
        }

        private void HandleCollisions(float dt)
        {    
            var objectsHit = new List<GameObject>();
            // The test uses where this tick's velocity will take the object, before the move is
            // applied.
            Collision.TestMove(dt, LinearVelocity, objectsHit);
            // Each hit object raises its own event. With no subscribers, the list is still
            // computed, but nothing is raised.
            if (OnCollision != null)
            {
                foreach(var other in objectsHit)
                {
                    OnCollision(this, new CollisionEventArgs(other));
                }
            }         
        }
    }
}
