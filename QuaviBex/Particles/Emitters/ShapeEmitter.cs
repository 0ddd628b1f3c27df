/*
 * Emits particles from random points supplied by a pluggable shape, with a direction sampled from
 * an angle range. The position and the direction are drawn independently.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;
using QuaviBex.Particles.Emitters.Shape;
using System;

namespace QuaviBex.Particles.Emitters
{
    [DisplayName("Shape Emitter")]
    public class ShapeEmitter : Emitter
    {
        public ShapeEmitter()
        {
            this.Angle = new VariableFloat(0, 360);
            // Starts with a point shape; Shape must stay non-null, because every emission calls
            // it.
            Shape = new QuaviBex.Particles.Emitters.Shape.PointShape();
        }

        [Description("The angle, in degrees, to release particles in.")]
        public VariableFloat Angle { get; set; }

        public IShape Shape { get; set; }

        /// <summary>
        /// The offset comes from the shape and the direction is the unit vector of the sampled
        /// angle in degrees. InitializeParticles then adds Offset and scales by speed.
        /// </summary>
        public override void GenerateOffsetAndForce(TimeSpan time, out Vector2 offset, out Vector2 force)
        {
            offset = Shape.GetRandomPosition();

            var angle = this.Angle.Sample();
            var angleRad = MathHelper.ToRadians(angle);
            force = new Vector2((float)System.Math.Cos(angleRad), (float)System.Math.Sin(angleRad));
        }
    }
}
