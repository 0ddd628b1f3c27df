using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Reus.Settings.Controller
{
    /// <summary>
    /// Represents a single component of the credits.
    /// </summary>
    public interface ICreditComponent
    {
        /// <summary>
        /// Draws the component to the screen.
        /// </summary>
        /// <param name="gameTime">
        /// The game time.
        /// </param>
        /// <param name="spriteBatch">
        /// The sprite batch which draws sprites.
        /// </param>
        /// <param name="creditDrawParameters">
        /// The parameters for drawing credits.
        /// </param>
        void Draw(GameTime gameTime, SpriteBatch spriteBatch, CreditDrawParameters creditDrawParameters);

        /// <summary>
        /// Calculates the total height of the component.
        /// </summary>
        void CalculateHeight();

        /// <summary>
        /// Calculates the total width of the component.
        /// </summary>
        void CalculateWidth();

        /// <summary>
        /// Gets the total height of the component.
        /// </summary>
        /// <returns>
        /// The height of the component.
        /// </returns>
        float GetHeight();

        /// <summary>
        /// Gets the width of the component.
        /// </summary>
        /// <returns>
        /// The width of the component.
        /// </returns>
        float GetWidth();

        /// <summary>
        /// Initializes the specified sprite batch.
        /// </summary>
        /// <param name="spriteBatch">
        /// The sprite batch.
        /// </param>
        /// <param name="creditDrawParameters">
        /// The credit Draw Parameters.
        /// </param>
        void Initialize(SpriteBatch spriteBatch, CreditDrawParameters creditDrawParameters);
    }
}
