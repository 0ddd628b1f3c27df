/*
 * Slows particles by subtracting a fraction of their momentum from their velocity on every update,
 * scaled by elapsed time.
 */
using Microsoft.Xna.Framework;
using System.ComponentModel;

namespace QuaviBex.Particles.Modifiers
{
    [Category("Force")]
    public class DampingModifier : Modifier
    {
        private float dampingCoefficient = 0.8f;

        public DampingModifier() { }

        [Category("Damping Modifier")]
        [DefaultValue(0.8f)]
        public float DampingCoefficient
        {
            get {
                return this.dampingCoefficient;
            }
            set {
                this.dampingCoefficient = value;
                this.InvokePropertyChanged("DampingCoefficient");
            }
        }

        public unsafe override void Process(EffectContext effect, float elapsedSeconds, Particle* particles, int count)
        {
            // Example: a coefficient of 0.8 and 0.5 seconds give a factor of -0.4, so a momentum
            // of (10,0) takes (4,0) off the velocity. A zero coefficient or zero elapsed time
            // leaves velocities unchanged.
            float dampingFactor = this.dampingCoefficient * elapsedSeconds * -1f;

            for (var particle = particles; particle<particles+count;particle++)
                particle->Velocity = particle->Velocity + particle->Momentum * dampingFactor;
        }
    }
}
