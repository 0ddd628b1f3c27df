/*
 * Adds a constant push to every particle inside a circle, scaled by strength and elapsed time.
 */
using Microsoft.Xna.Framework;
using System.ComponentModel;

namespace QuaviBex.Particles.Modifiers
{
    [Category("Force")]
    public class RadialForceModifier : Modifier
    {
        public RadialForceModifier()
        {

        }

        [Category("Modifier")]
        public Vector2 Position { get; set; }

        private float radius;
        [Category("Modifier")]
        public float Radius
        {
            get {
                return this.radius;
            }
            set {
                this.radius = value;
                // The squared radius is cached here for the distance test. It stays 0 until Radius
                // is set, and in that state no particle passes the strict less-than check.
                this.squareRadius = this.radius * this.radius;
                this.InvokePropertyChanged("Radius");
            }
        }

        public Vector2 Force { get; set; }

        public float Strength { get; set; }

        float squareRadius;

        public unsafe override void Process(EffectContext effect, float elapsedSeconds, Particle* particles, int count)
        {
            Vector2 direction;
            float strength = this.Strength * elapsedSeconds;
            // Computed once for the whole batch. Example: Force (0,1), Strength 2 and 0.5 seconds
            // add (0,1) to each particle in range.
            Vector2 force = this.Force * strength;

            for (var particle = particles; particle<particles+count;particle++)
            {
                // The difference vector serves only the distance test. The push always follows
                // Force, not the direction to the center.
                direction = this.Position - particle->Position;
                var dist = direction.LengthSquared();
                // Squared distances avoid a square root. With radius 10, a particle 6 units away
                // gives 36 < 100 and is pushed, while one at exactly 10 is not.
                if (dist < this.squareRadius)
                {
                    particle->Velocity = particle->Velocity + force;
                }
            }
        }
    }
}
