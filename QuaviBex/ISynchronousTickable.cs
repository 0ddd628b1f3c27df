/*
 * Declares the Tick callback that Ticker.TickAll invokes on each registered object.
 */
using Microsoft.Xna.Framework;

namespace QuaviBex
{
    public interface ISynchronousTickable
    {
        void Tick(GameTime gameTime);
    }
}
