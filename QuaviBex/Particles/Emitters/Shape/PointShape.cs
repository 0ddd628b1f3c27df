using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace QuaviBex.Particles.Emitters.Shape
{
    /// <summary>
    /// All particles start at the emitter's origin; only their directions differ.
    /// </summary>
    [DisplayName("Point")]
    public class PointShape : IShape
    {
        public Vector2 GetRandomPosition()
        {
            return Vector2.Zero;
        }
    }
}
