/*
 * Turns a frame's GameTime into a smoothed GameTime.
 */
using Microsoft.Xna.Framework;

namespace Reus
{
    interface IDeltaTimeSmoother
    {
        GameTime Smooth(GameTime gameTime);
    }
}
