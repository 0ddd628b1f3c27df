using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace QuaviBex.Particles.Modifiers
{
    [Category("Force")]
    public class SingularityModifier : Modifier
    {
        /// <summary>
        /// Gets or sets the position of the singularity.
        /// </summary>
        public Vector2 Position { get; set; }

        /// <summary>
        /// Gets or sets the amount of force that the singularity applies to particles.
        /// </summary>
        public float Force { get; set; }

        /// <summary>
        /// Gets a value indicating whether to apply the specified force in local space.
        /// </summary>
        /// <value><c>true</c> to rotate the applied force along with the particle system; <c>false</c> otherwise. The default is <c>false</c>.</value>
        /// <remarks>If the force is rotated along with the particle system, down will be relative to the system itself.</remarks>
        [Description("True to rotate the applied force along with the particle system; false otherwise. If the force is rotated along with the particle system, down will be relative to the system itself.")]
        [DefaultValue(false)]
        [Category("Linear Force Modifier")]
        [ContentSerializer(Optional = true)]
        public bool ForceInLocalSpace { get; private set; }

        #region IEffectModifier Members

        public override unsafe void Process(EffectContext effect, float elapsedSeconds, Particle* particles, int count)
        {
            // Force is scaled by the frame time so the pull is per second and does not depend on
            // frame rate.
            float globalForce = Force * elapsedSeconds;

            var singularityPosition = Position;
            if (ForceInLocalSpace)
            {
                // In local space the position follows the system's world transform; otherwise it
                // is already in world coordinates.
                singularityPosition = effect.WorldTransform.TransformPoint(singularityPosition);
            }

            Particle* p = particles;

            for (int i = 0; i < count; i++)
            {
                // The pull has the same strength at any distance; only the direction changes. A
                // particle exactly at the singularity has no direction and is not pulled.
                var direction = singularityPosition - p->Position;
                if (direction != Vector2.Zero)
                    p->Velocity += Vector2.Normalize(direction) * globalForce;
                p++;
            }
        }

        #endregion
    }
}
