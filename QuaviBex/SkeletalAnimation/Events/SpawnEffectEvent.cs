using Microsoft.Xna.Framework;

using QuaviBex.Particles;

namespace QuaviBex.SkeletalAnimation.Events
{
    /// <summary>
    /// Skeletal animation event that starts a particle effect, with options for joint tracking,
    /// layer and disable time.
    /// </summary>
    public class SpawnEffectEvent : SpatialEvent
    {
        public string Tag { get; internal set; }

        /// <summary>
        /// The particle effect.
        /// </summary>
        public ParticleEffect Effect { get; internal set; }    

        /// <summary>
        /// Adjust the particle effect to follow the effect's target joint in the skeleton? (At the joint's 
        /// origin point).
        /// </summary>
        public bool TrackJoint { get; internal set; }
    
        /// <summary>
        /// If set, this overrides the effect's decay time.
        /// </summary>
        public double DisableTime { get; internal set; }

        /// <summary>
        /// The rendering layer on which to draw the effect.
        /// </summary>
        public int Layer { get; internal set; }
    }
}
