/*
 * Adds a constant force to the velocity of every live particle in each simulation step, optionally
 * rotated and scaled by the effect's world transform.
 */
namespace QuaviBex.Particles.Modifiers
{
    using System.ComponentModel;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;

    [Category("Force")]
    public class LinearForceModifier : Modifier
    {
        private Vector2 force;
        private bool forceInLocalSpace = true;

        [Category("Linear Force Modifier")]
        public Vector2 Force
        {
            get { return force; }
            set
            {
                force = value;
                InvokePropertyChanged(nameof(Force));
            }
        }

        [Category("Linear Force Modifier")]
        [Description(
            "True to rotate the applied force along with the particle system; false otherwise. " +
            "If the force is rotated along with the particle system, down will be relative to the system itself.")]
        [ContentSerializer(Optional = true)]
        [DefaultValue(true)]
        public bool ForceInLocalSpace
        {
            get { return forceInLocalSpace; }
            set { forceInLocalSpace = value; }
        }

        public override unsafe void Process(EffectContext effect, float elapsedSeconds, Particle* particles, int count)
        {
            // The force is scaled by the step time: (0, 100) over 0.02 s adds (0, 2) to Velocity,
            // which ApplyMotion then folds into momentum. For particles stored in world space the
            // force is turned by the effect transform, with no translation. For local particles it
            // is left as is, since rendering transforms them later.
            var resolvedForce = force * elapsedSeconds;
            if (!effect.KeepLocal && ForceInLocalSpace)
                resolvedForce = effect.WorldTransform.TransformVector(resolvedForce);

            for (var i = 0; i < count; i++)
                particles[i].Velocity += resolvedForce;
        }
    }
}
