using Microsoft.Xna.Framework;

namespace QuaviBex.Particles
{
    /// <summary>
    /// The state of one particle. Emitters fill it in and modifiers change it in place through
    /// pointers, so it holds plain fields only.
    /// </summary>
    public struct Particle
    {
        public Vector2 Position;
        /// <summary>
        /// The impulse added since the last motion step; it is folded into Momentum there.
        /// </summary>
        public Vector2 Velocity;
        public Vector2 Momentum;
        public Vector2 Scale;
        /// <summary>
        /// In radians.
        /// </summary>
        public float Rotation;
        public Vector4 Color;
        /// <summary>
        /// Seconds left to live; the particle expires when it reaches zero.
        /// </summary>
        public float TTL;
        public float TotalTimeToLive;
        public int TextureIndex;

        /// <summary>
        /// The part of its life the particle has lived: 0 when emitted, 1 when it expires.
        /// </summary>
        public float Age
        {
            get { return 1f - TTL / TotalTimeToLive; }
        }
    }
}
