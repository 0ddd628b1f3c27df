/*
 * Moves its owner around the origin of its parent space on a circle of radius Distance, advancing
 * the angle every tick. The owner can also be turned to follow the path.
 */
using System;
using Microsoft.Xna.Framework;
using QuaviBex;
using QuaviBex.Collections;
using QuaviBex.Game;
using QuaviBex.Game2D;

namespace Reus.View.Components
{
    internal class CircularTrajectoryComponent : GameComponent2D, ISynchronousTickable
    {
        private IndexedListNode<ISynchronousTickable> tickerEntry;
        private float angle;

        public CircularTrajectoryComponent(float velocity, float distance, float angle, bool changeRotation)
        {
            Velocity = velocity;
            Distance = distance;
            // Starting angle in radians; Tick adds to it, and the Angle property reads it.
            this.angle = angle;
            ChangeRotation = changeRotation;
        }

        public CircularTrajectoryComponent(float velocity, float distance, float angle)
            : this(velocity, distance, angle, false)
        {
        }

        public bool ChangeRotation { get; set; }

        public float Velocity { get; set; }

        public float Distance { get; set; }

        public float Angle { get { return angle; } }

        protected override void OnLoad()
        {
            base.OnLoad();
            tickerEntry = Ticker.RegisterTickable(this);
        }

        protected override void OnUnload()
        {
            base.OnUnload();
            tickerEntry.Remove();
        }

        public void Tick(GameTime gameTime)
        {
            // Velocity is a distance per second along the circle, and dividing by the radius turns
            // it into radians per second. For example, velocity 10 and distance 5 give 2 rad/s.
            float percent = Velocity / Distance;
            angle += (float)(percent * gameTime.ElapsedGameTime.TotalSeconds);
            // Angle 0 places the owner at (Distance, 0), and π/2 places it at (0, Distance).
            Owner.SetValue(Spatial2D.PositionPropertyMeta, new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * Distance);
            if (ChangeRotation)
            {
                // Subtracting π/2 offsets the owner's rotation a quarter turn from the radial
                // angle, so at angle 0 the rotation is -π/2.
                Owner.SetValue(Spatial2D.RotationPropertyMeta, (-(float)Math.PI / 2) + angle);
            }
        }
    }
}
