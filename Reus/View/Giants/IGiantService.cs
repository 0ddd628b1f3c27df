/*
 * Looks up the giant representation located at a world-space point.
 */
using Microsoft.Xna.Framework;


namespace Reus.View.Giants
{
    public interface IGiantService
    {
        GiantRepresentation GetGiantAt(Vector2 worldCoordinates);
    }
}
