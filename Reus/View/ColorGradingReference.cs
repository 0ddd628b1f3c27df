/*
 * Builds a color grading reference image, a texture size*size texels wide and size tall that holds
 * every combination of size levels per channel, and draws it at the screen origin.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex;
using QuaviBex.Graphics;

namespace Reus.View
{
    /// <summary>
    /// Class that creates color grading reference image
    /// </summary>
    class ColorGradingReference
    {
        SpriteBatch spriteBatch;
        Texture2D gradingReference;

        public ColorGradingReference(GraphicsDevice device, int size=32)
        {
            spriteBatch = Singleton<GlobalSpriteBatch>.Instance.SpriteBatch;

            // create color grading reference texture with given size
            gradingReference = new Texture2D(device, size*size, size); 
            // Levels run from 0 to 1 inclusive, so with size 32 each step is 1/31.
            float step = 1.0f / (size - 1);
            Color[] gradingData = new Color[size * size * size];

            // fill texture with colors
            for (int z = 0; z < size; z++)
            {
                for (int g = 0; g < size; g++)
                {
                    for (int r = 0; r < size; r++)
                    {
                        // Each row is one green level, split into size blocks, one per blue level,
                        // with red rising inside each block. Example with size 32: row 2, column
                        // 3*32+5 = 101 holds red 5/31, green 2/31 and blue 3/31.
                        int index = g * size * size + z * size + r;
                        Vector3 color = new Vector3(r * step, g * step, z * step);
                        gradingData[index] = new Color(color);
                    }
                }
            }

            gradingReference.SetData(gradingData);
        }

        public void Draw()
        {
            spriteBatch.Begin();
            spriteBatch.Draw(gradingReference, Vector2.Zero, Color.White);
            spriteBatch.End();
        }
    }
}
