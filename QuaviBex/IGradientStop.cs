/*
 * Gradient stop with a float position that can be read and set.
 */
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework;

namespace QuaviBex
{
    public interface IGradientStop
    {
        float Position { get; set; }
    }
}
