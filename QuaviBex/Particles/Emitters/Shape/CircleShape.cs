/*
 * Produces random points in or on a circle of a given radius, centered on (0,0).
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace QuaviBex.Particles.Emitters.Shape
{
    [DisplayName("Circle")]
    public class CircleShape : IShape
    {

        public CircleShape()
        {
            this.Radius = 20.0f;
            this.OnEdge = false;
        }

        public float Radius { get; set; }

        [DefaultValue(false)]
        public bool OnEdge { get; set; }

        #region IShape Members

        public Vector2 Position { get; set; }

        public Vector2 GetRandomPosition()
        {
            // The angle is uniform over the whole turn, in radians.
            var rndAngle = RandomHelper.NextDouble(0, Math.PI*2);

            var offset = new Vector2((float)Math.Cos(rndAngle), (float)Math.Sin(rndAngle));

            // With OnEdge the point sits exactly at Radius. Otherwise the distance is Radius times
            // the square root of a uniform sample, so a sample of 0.25 gives 0.5, which is 10 for
            // the default radius of 20.
            if (this.OnEdge)
                return offset*this.Radius;
            else
                return offset*this.Radius * (float)Math.Sqrt(RandomHelper.NextDouble(0,1)); // The sqrt makes the distribution uniform
        }

        #endregion
    }
}
