/*
 * Declares a shape that can produce a random 2D position.
 */
using Microsoft.Xna.Framework;

namespace QuaviBex.Particles.Emitters.Shape
{
    public interface IShape
    {
        Vector2 GetRandomPosition();
    }

}
