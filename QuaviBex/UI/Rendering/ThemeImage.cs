/*
 * Holds the settings of one named theme image: its texture and the source rectangle taken from it,
 * alignment, margin, border, overlay flag and tint color. Setters are internal, so only code in
 * this assembly fills the values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace QuaviBex.UI.Rendering
{
    public class ThemeImage : INamedObject
    {
        public string Name { get; internal set; }
        public Texture2D Texture { get; internal set; }
        // ReSharper disable once InconsistentNaming
        public HorizontalAlignment HorizontalAlignment { get; internal set; }
        // ReSharper disable once InconsistentNaming
        public VerticalAlignment VerticalAlignment { get; internal set; }
        public Vector4 Margin { get; internal set; }
        public Rectangle SourceRectangle { get; internal set; }
        public Vector4 Border { get; internal set; }
        public bool IsOverlay { get; internal set; }
        public Color Color { get; internal set; }
    }
}
