/*
 * Declares two per-frame update methods, each given the current GameTime.
 */
using Microsoft.Xna.Framework;

namespace QuaviBex.Game2D
{
    public interface ITickable
    {
        void UpdateMind(GameTime gameTime);
        void UpdateState(GameTime gameTime);
    }
}
