using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Game;

namespace QuaviBex.UI.Controls
{
    /// <summary>
    /// Shows a texture, or a part of it, stretched over the area inside its padding. Unless given a
    /// size it asks for the picture's own size.
    /// </summary>
    public class Image : UIControl
    {
        public static readonly GamePropertyMetadata<Texture2D> TexturePropertyMeta = GamePropertyDatabase.CreateProperty<Texture2D>("Texture", "Appearance", null, null);
        public static readonly GamePropertyMetadata<Rectangle?> SourceRectanglePropertyMeta = GamePropertyDatabase.CreateProperty<Rectangle?>("SourceRectangle", "Appearance", "", null);

        public Image()
        {
            Style = "Image";
            Properties.Get(TexturePropertyMeta).Changed += (s, e) => InvalidateMeasure();
            Properties.Get(SourceRectanglePropertyMeta).Changed += (s, e) => InvalidateMeasure();
        }

        public Texture2D Texture
        {
            get { return GetValue(TexturePropertyMeta); }
            set { SetValue(TexturePropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the part of the texture to show; null shows all of it.
        /// </summary>
        public Rectangle? SourceRectangle
        {
            get { return GetValue(SourceRectanglePropertyMeta); }
            set { SetValue(SourceRectanglePropertyMeta, value); }
        }

        protected override Vector2 OnMeasure(Vector2 availableSize)
        {
            var size = base.OnMeasure(availableSize);

            if (Texture == null)
                return size;

            var source = SourceRectangle ?? Texture.Bounds;
            var padding = Padding;

            // An explicit Width or Height stays as base.OnMeasure gave it.
            if (!(Width > 0 && Width != float.PositiveInfinity))
                size.X = Math.Max(size.X, source.Width + padding.X + padding.Z);

            if (!(Height > 0 && Height != float.PositiveInfinity))
                size.Y = Math.Max(size.Y, source.Height + padding.Y + padding.W);

            return size;
        }
    }
}
