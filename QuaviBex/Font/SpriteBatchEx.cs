using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace QuaviBex.Font
{
    public static class SpriteBatchEx
    {
        /// <summary>
        /// Draws text in a Font with its top left at the position, turned and scaled about the
        /// origin as SpriteBatch does. The first character is kerned against lastCharacter, the
        /// one drawn before it ('\0' for none). Fonts have no mirrored drawing, so effects is not
        /// applied.
        /// </summary>
        public static void DrawString(this SpriteBatch spriteBatch, Font font, string text, Vector2 position, Color color,
            float rotation = 0f, Vector2 origin = default(Vector2), Vector2? scale = null,
            SpriteEffects effects = SpriteEffects.None, float layerDepth = 0f, char lastCharacter = '\0')
        {
            if (text.Length > 0 && lastCharacter != '\0')
            {
                var first = text.Substring(0, 1);
                origin.X -= font.MeasureWidth(first, lastCharacter) - font.MeasureWidth(first);
            }

            font.SpriteFont.DrawText(spriteBatch, text, position, color, rotation, origin, scale ?? Vector2.One, layerDepth);
        }
    }
}
