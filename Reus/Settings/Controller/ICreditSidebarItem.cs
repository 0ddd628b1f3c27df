using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Reus.Settings.Controller
{
    /// <summary>
    /// Represents an element in the sidebar of the credits screen.
    /// </summary>
    public interface ICreditSidebarItem
    {
        /// <summary>
        /// Draws the element to the specified sprite batch.
        /// </summary>
        /// <param name="gameTime">
        /// The game time.
        /// </param><param name="spriteBatch">
        /// The sprite batch.
        /// </param>
        void Draw(GameTime gameTime, SpriteBatch spriteBatch);
    }
}
