/*
 * Particle modifier that spins particles at a constant rate, adding the same angle to every
 * processed particle's rotation on each update.
 */
using System;
using System.ComponentModel;

using Microsoft.Xna.Framework;

namespace QuaviBex.Particles.Modifiers
{
    /// <summary>
    /// Makes particles rotate.
    /// </summary>
    [Category("Rotation")]
    public class RotationModifier : Modifier
    {
        /// <summary>
        /// The rate of rotation in degrees.
        /// </summary>
        [Category("Rotation Modifier")]
        [DisplayName("Rotation Rate")]
        [DefaultValue(180.0f)]
        [Description("The rate of rotation in degrees per second.")]
        public float RotationRate 
        {
            get
            {
                return this.rotationRate;
            }
            set
            {
                this.rotationRate = value;
                // The radian value is cached here so Process needs no conversion on each call.
                this.rotationRateInRadians = MathHelper.ToRadians(this.rotationRate);
                InvokePropertyChanged("RotationRate");
            }
        }

        /// <summary>
        /// These defaults give 180°/s, the value declared in the DefaultValue attribute.
        /// </summary>
        private float rotationRate = 180.0f;
        private float rotationRateInRadians = (float)Math.PI;        

        /// <summary>
        /// Walks count particles starting at the pointer. At 180 degrees per second (π radians) and
        /// 0.5 elapsed seconds, each rotation grows by π/2; a count of zero changes nothing.
        /// </summary>
        public override unsafe void Process(EffectContext effect, float elapsedSeconds, Particle* particles, int count)
        {
            var deltaRot = this.rotationRateInRadians * elapsedSeconds;
            
            var particle = particles;            
            for (int i = 0; i < count; i++, particle++)
            {
                particle->Rotation += deltaRot;
            }
        }
    }
}
