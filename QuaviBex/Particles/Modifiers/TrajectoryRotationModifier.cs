/*
 * Turns each particle to face its direction of travel, taken from its momentum, plus a fixed angle
 * offset. The result is kept in the range -π to π.
 */
using System;
using Microsoft.Xna.Framework;
using System.ComponentModel;

namespace QuaviBex.Particles.Modifiers
{
    [Category("Rotation")]
    public class TrajectoryRotationModifier : Modifier
    {
        public TrajectoryRotationModifier()
        {
           
        }

        private float rotationOffset = 0.0f;
        /// <summary>
        /// Cached in radians by the RotationOffset setter so Process does no conversion; both
        /// values start at zero.
        /// </summary>
        private float rotationOffsetRadians = 0;


        [DefaultValue(0.0f)]
        [Description("The offset for the rotation in degrees")]
        [Category("Trajectory Rotation")]
        public float RotationOffset
        {
            get {
                return this.rotationOffset;
            }
            set {
                this.rotationOffset = value;
                this.rotationOffsetRadians = MathHelper.ToRadians(this.rotationOffset);
                this.InvokePropertyChanged("RotationOffset");
            }
        }

        public unsafe override void Process(EffectContext effect, float elapsedSeconds, Particle* particles, int count)
        {
            for (var particle = particles; particle<particles+count;particle++)
            {
                // Negating atan2 flips the angle's sign. A zero momentum gives atan2 of 0, so the
                // rotation is just the offset.
                float newRotation = -(float)Math.Atan2((double)particle->Momentum.Y, (double)particle->Momentum.X);
                particle->Rotation = newRotation + this.rotationOffsetRadians;
                // A single shift of 2π is applied. Momentum (0,-1) gives π/2, and an offset of 180
                // degrees makes 3π/2, which is wrapped to -π/2.
                if (particle->Rotation > MathHelper.Pi)
                    particle->Rotation = particle->Rotation - MathHelper.TwoPi;
                else if (particle->Rotation < -MathHelper.Pi)
                    particle->Rotation = particle->Rotation + MathHelper.TwoPi;
            }
        }
    }
}
