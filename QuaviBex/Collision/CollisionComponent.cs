/*
 * Keeps an axis-aligned collision rectangle for a game object and registers it with the
 * environment's collision service while the object is loaded. The local rectangle is turned into a
 * world rectangle from the Spatial2D position and scale. That world rectangle is recomputed
 * whenever the rectangle is set or the spatial's position, rotation or scale changes. TestMove
 * builds a trial rectangle at the position after dt seconds of velocity and collects the owner of
 * each collider the service returns.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Game;
using GameComponent = QuaviBex.Game.GameComponent;
using QuaviBex.Game2D;

namespace QuaviBex.Collision
{
    public class CollisionComponent : GameComponent
    {
        public Spatial2D Spatial { get; set; }

        private Rectangle collisionRect; 
        public Rectangle CollisionRectangle
        {
            get { return collisionRect; }
            // Setting the rectangle refreshes the world copy at once, so WorldCollisionRectangle
            // does not lag behind a new local rectangle.
            set { collisionRect = value; UpdateSceneData(); }
        }

        private Rectangle worldCollisionRect; 
        public Rectangle WorldCollisionRectangle
        {
            get { return worldCollisionRect; }            
        }

        private void UpdateSceneData()
        {
            // Before OnLoad finds a Spatial2D, or if the object has none, the world rectangle is
            // simply the local one.
            if (Spatial == null)
            {
                worldCollisionRect = collisionRect;
                return;
            }

            worldCollisionRect = CalculateWorldRectangle(Spatial.Position, 
                                                         Spatial.Scale, 
                                                         Spatial.Rotation);
        }

        /// <summary>
        /// Scales the rectangle about its own center and shifts it by position; rotation takes no
        /// part in the arithmetic, so the result stays axis-aligned. Example: local (0,0,10,20) has
        /// center (5,10); with position (100,50) and scale (2,2) this gives X 5+100-10=95, Y
        /// 10+50-20=40, width 20 and height 40.
        /// </summary>
        private Rectangle CalculateWorldRectangle(Vector2 position, Vector2 scale, float rotation)
        {
            return new Rectangle((int)(collisionRect.Center.X + position.X - (collisionRect.Width / 2f) * scale.X),
                                 (int)(collisionRect.Center.Y + position.Y - (collisionRect.Height / 2f) * scale.Y),
                                 (int)(collisionRect.Width * scale.X),
                                 (int)(collisionRect.Height * scale.Y)
                                );
        }

        private ICollisionService collisionManager;
        protected override void OnLoad()
        {
            Spatial = Owner.Components.FindComponent<Spatial2D>();
            if (Spatial != null)
            {
                Spatial.PositionChanged += (s, e) => UpdateSceneData();
                Spatial.RotationChanged += (s, e) => UpdateSceneData();
                Spatial.ScaleChanged += (s, e) => UpdateSceneData();
                UpdateSceneData();
            }

            collisionManager = Owner.Environment.Services.GetService<ICollisionService>();
            collisionManager.Add(this);
        }

        protected override void OnUnload()
        {
            collisionManager.Remove(this);
        }

        /// <summary>
        /// Only queries: neither the position nor the stored world rectangle change. It needs
        /// OnLoad to have set both Spatial and the collision service. Hits are appended, so entries
        /// already in objectsHit are kept.
        /// </summary>
        public void TestMove(float dt, Vector2 velocity, List<GameObject> objectsHit)
        {
            var testRect = CalculateWorldRectangle(Spatial.Position + dt * velocity, 
                                                             Spatial.Scale, 
                                                             Spatial.Rotation);
            var otherCollisionComponents = new List<CollisionComponent>();
            collisionManager.Query(testRect, otherCollisionComponents, Owner);
            foreach(var otherCollider in otherCollisionComponents)
            {
                objectsHit.Add(otherCollider.Owner);
            }
        }

        public CollisionComponent()
        {
        }

        public CollisionComponent(Rectangle collisionBox)
            : this()
        {
            CollisionRectangle = collisionBox;
        }
    }
}
