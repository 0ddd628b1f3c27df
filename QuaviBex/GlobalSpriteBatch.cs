/*
 * Holds one shared SpriteBatch through the Singleton base.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace QuaviBex
{
    public class GlobalSpriteBatch : Singleton<GlobalSpriteBatch>
    {
        public SpriteBatch SpriteBatch { get; set; }
    }
}
