using System;
using System.IO;
using System.Linq;
using FontStashSharp;
using FontStashSharp.Interfaces;
using FontStashSharp.Rasterizers.StbTrueTypeSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace QuaviBex.Font
{
    /// <summary>
    /// A TrueType font at one pixel size. FontStashSharp rasterizes the glyphs when they are first
    /// drawn, on the device of the SpriteBatch drawing them; measuring needs no device. A path
    /// that does not exist falls back to DejaVu Sans from Debian's fonts-dejavu-core.
    /// </summary>
    public class Font : IDisposable
    {
        private const string FallbackFolder = "/usr/share/fonts/truetype/dejavu/";

        private readonly FontSystem fontSystem;
        private readonly IFontSource source;
        private readonly float size;

        public Font(GraphicsDevice graphicsDevice, string pathOrName, float size, FontStyle style = FontStyle.Regular)
        {
            var path = File.Exists(pathOrName)
                ? pathOrName
                : FallbackFolder + (style == FontStyle.Bold ? "DejaVuSans-Bold.ttf" : "DejaVuSans.ttf");
            var data = File.ReadAllBytes(path);

            this.size = size;
            fontSystem = new FontSystem();
            fontSystem.AddFont(data);
            SpriteFont = fontSystem.GetFont(size);
            source = new StbTrueTypeSharpLoader(new StbTrueTypeSharpSettings()).Load(data);

            source.GetMetricsForSize(size, out var ascent, out var descent, out var lineHeight);
            Ascent = ascent;
            Descent = descent;
            LineHeight = lineHeight;
            Leading = lineHeight - ascent + descent;
        }

        /// <summary>
        /// Height above the baseline, in pixels.
        /// </summary>
        public float Ascent { get; private set; }

        /// <summary>
        /// Depth below the baseline, in pixels; negative.
        /// </summary>
        public float Descent { get; private set; }

        /// <summary>
        /// Extra space between one line's descent and the next line's ascent.
        /// </summary>
        public float Leading { get; private set; }

        public float LineHeight { get; private set; }

        internal DynamicSpriteFont SpriteFont { get; private set; }

        /// <summary>
        /// The advance of the text, kerned against the character drawn before it ('\0' for none).
        /// </summary>
        public float MeasureWidth(string text, char previousCharacter = '\0')
        {
            var width = 0f;
            int? previous = previousCharacter == '\0' ? (int?)null : GlyphOf(previousCharacter);

            foreach (var character in text)
            {
                var glyph = GlyphOf(character);
                if (previous.HasValue)
                    width += source.GetGlyphKernAdvance(previous.Value, glyph, size);

                source.GetGlyphMetrics(glyph, size, out var advance, out _, out _, out _, out _);
                width += advance;
                previous = glyph;
            }

            return width;
        }

        /// <summary>
        /// The widest line and the height of all lines of the text.
        /// </summary>
        public Vector2 MeasureString(string text)
        {
            var lines = text.Split('\n');
            return new Vector2(lines.Max(line => MeasureWidth(line)), lines.Length * LineHeight);
        }

        public void Dispose()
        {
            fontSystem.Dispose();
        }

        private int GlyphOf(char character)
        {
            return source.GetGlyphId(character) ?? 0;
        }
    }
}
