using System;
using Microsoft.Xna.Framework;

namespace QuaviBex
{
    /// <summary>
    /// Color conveter class that translates RGB color values into HSV and HSL.
    /// </summary>
    public static class ColorConverter
    {
        /// <summary>
        /// Convert color values from HSV (hue, saturation, value) into RGB (red, green, blue).
        /// </summary>
        /// <param name="color">The color HSV.</param>
        /// <remarks>
        /// HSV is cylindrical <see cref="http://en.wikipedia.org/wiki/File:Hsv-hsl.svg"/>
        /// therefore all hue values are 0 <= H < 1 (representing an angle).
        /// Sat and Value are 0 <= S <= 1.
        /// </remarks>
        public static Vector3 HSVToRGB(Vector3 color)
        {
            // C is chroma and m lifts all three channels. HSV (0, 1, 1) gives C=1 and m=0, so the
            // result is pure red (1, 0, 0).
            float C = color.Z * color.Y;
            float m = color.Z - C;

            return HueToRGB(color.X, C) + new Vector3(m, m, m);
        }

        /// <summary>
        /// Convert color values from RGB (red, green, blue) into HSV (hue, saturation, value).
        /// </summary>
        /// <param name="color">The color RGB.</param>
        /// <remarks>
        /// RGB is cartesisan <see cref="http://en.wikipedia.org/wiki/File:RGB_color_solid_cube.png"/>
        /// therefore all values are 0 <= v <= 1.
        /// </remarks>
        public static Vector3 RGBToHSV(Vector3 color)
        {
            float max = Math.Max(Math.Max(color.X, color.Y), color.Z);
            float min = Math.Min(Math.Min(color.X, color.Y), color.Z);

            float C = max - min;

            // max is floored at 1e-6, so black gives saturation 0 rather than a division by zero.
            return new Vector3(RGBToHue(color), (float)(C / Math.Max(1e-6, max)), max);
        }

        /// <summary>
        /// Convert color values from HSL (hue, saturation, lightness) into RGB (red, green, blue).
        /// </summary>
        /// <param name="hsl">The color HSL.</param>
        /// <remarks>
        /// HSL is double hexcone <see cref="http://en.wikipedia.org/wiki/File:Hsl-hsv_models.svg"/>
        /// therefore all hue values are 0 <= H < 1 (representing an angle).
        /// Sat and Lightness are 0 <= S <= 1.
        /// </remarks>
        public static Vector3 HSLToRGB(Vector3 hsl)
        {
            // With L=0.5 and S=1, C=1 and m=0, so the colour is fully saturated with no lift.
            float C = (1 - Math.Abs(2 * hsl.Z - 1)) * hsl.Y;
            float m = hsl.Z - 0.5f * C;


            return HueToRGB(hsl.X, C) + new Vector3(m, m, m);
        }

        /// <summary>
        /// Convert color values from RGB (red, green, blue) into HSL (hue, saturation, lightness).
        /// </summary>
        /// <param name="color">The color RGB.</param>
        /// <remarks>
        /// RGB is cartesisan <see cref="http://en.wikipedia.org/wiki/File:RGB_color_solid_cube.png"/>
        /// therefore all values are 0 <= v <= 1.
        /// </remarks>
        public static Vector3 RGBToHSL(Vector3 color)
        {
            float max = Math.Max(Math.Max(color.X, color.Y), color.Z);
            float min = Math.Min(Math.Min(color.X, color.Y), color.Z);

            float C = max - min;
            float L = 0.5f * (max + min);
            // The denominator is 2L when L is at most 0.5 and 2-2L above it. For example, L=0.75
            // with C=0.5 gives S=1. The 1e-6 floor covers black and white.
            float denominator = Math.Abs(2 * ((L > 0.5f) ? 1 : 0) - 2 * L);

            float S = (float)(C / Math.Max(denominator, 1e-6));

            float H = RGBToHue(color);

            return new Vector3(H, S, L);

        }

        /// <summary>
        /// Convert hue into RGB color space.
        /// </summary>
        /// <param name="H">The hue.</param>
        /// <param name="C">The value.</param>
        public static Vector3 HueToRGB(float H, float C)
        {
            // hprime picks one of six 60-degree sectors. H=0.5 gives hprime 3 and X=C, which is
            // cyan (0, C, C). A negative H keeps its sign under %, so the index goes negative and
            // the array access throws.
            float hprime = H * 360 / 60 % 6;
            float X = C * (1 - Math.Abs(hprime % 2 - 1));

            Vector3[] triplets = new Vector3[]{
                new Vector3(C, X, 0),
                new Vector3(X, C, 0),
                new Vector3(0, C, X),
                new Vector3(0, X, C),
                new Vector3(X, 0, C),
                new Vector3(C, 0, X)
            };

            int index = (int)Math.Floor(hprime);
            return triplets[index];
        }

        /// <summary>
        /// Convert color values from RGB (red, green, blue) into hue value.
        /// </summary>
        /// <param name="color">The color RGB.</param>
        /// <remarks>
        /// RGB is cartesisan <see cref="http://en.wikipedia.org/wiki/File:RGB_color_solid_cube.png"/>
        /// therefore all values are 0 <= v <= 1.
        /// </remarks>
        public static float RGBToHue(Vector3 color)
        {
            float max = Math.Max(Math.Max(color.X, color.Y), color.Z);
            float min = Math.Min(Math.Min(color.X, color.Y), color.Z);

            float C = max - min;

            // For greys C is 0, every difference is 0 and the clamp avoids dividing by zero, so
            // the hue comes out as factor/6.
            float hueModulus = (float)(1.0f / Math.Max(C, 1e-6));

            // sector is 0 when red is the maximum, 1 when green is, and 2 only when blue alone is.
            // Ties go to red, then green.
            int t_x = Math.Abs(2 * ((max == color.Z) ? 1 : 0) - ((max == color.Y) ? 1 : 0));
            int t_y = ((max == color.X) ? 0 : 1);


            int sector = t_x * t_y;

            float[] vecDiff = new float[] { color.Y - color.Z, color.Z - color.X, color.X - color.Y };
            // The extra 6 wraps negative red-sector hues. (1, 0, 0.5) gives (-0.5 + 6) / 6, about
            // 0.917.
            float factor = (2 * sector + ((max == color.X && color.Y < color.Z) ? 1 : 0) * 6); //(6 is max factor)

           return (vecDiff[sector] * hueModulus + factor) / 6f; // normalized between 0 <= H < 1 (angle)
        }

        public static Color ConvertForPelvonix(string str)
        {
            // Parsed as base 16. The low 24 bits become red, green and blue, so "FF8000" gives
            // (255, 128, 0). Higher bits are dropped, and text that is not hexadecimal makes
            // Convert throw.
            int rgb = Convert.ToInt32(str, 16);

            return new Color((rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, (rgb) & 0xFF);
        }
    }
}
