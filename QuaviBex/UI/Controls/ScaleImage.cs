/*
 * Measures an image so it fits inside the available space minus padding while keeping the
 * texture's aspect ratio. By default it can shrink the image but not enlarge it. Children are
 * measured against the same padded space.
 */
using QuaviBex.Game;
using Microsoft.Xna.Framework;
using System;

namespace QuaviBex.UI.Controls
{
    public class ScaleImage : Image 
    {
        /// <summary>
        /// The default of false means images are only ever shrunk unless magnification is switched
        /// on.
        /// </summary>
        public static readonly GamePropertyMetadata<bool> AllowMagnificationPropertyMeta = GamePropertyDatabase.CreateProperty<bool>("AllowMagnification", "Appearance", null, false);

        public bool AllowMagnification
        {
            get { return GetValue<bool>(AllowMagnificationPropertyMeta); }
            set { SetValue(AllowMagnificationPropertyMeta, value); }
        }

        protected override Vector2 OnMeasure(Vector2 availableSize)
        {
            // An explicit Width or Height narrows the available space only when it is positive,
            // finite and smaller than what is offered.
            if (Width > 0 && !float.IsPositiveInfinity(Width) && Width < availableSize.X)
            {
                   availableSize.X = Width;
            }
 
            if (Height > 0 && !float.IsPositiveInfinity(Height) && Height < availableSize.Y)
            {
                availableSize.Y = Height;
            }

            // Padding X and Z are the horizontal edges, while Y and W are the vertical ones.
            availableSize.X = availableSize.X - (Padding.X + Padding.Z);
            availableSize.Y = availableSize.Y - (Padding.Y + Padding.W);
 
            foreach (UIControl child in Children)
            {
                child.Measure(availableSize);
            }
 
            // Without a texture, the whole padded space is reported as the desired size.
            if (Texture == null)
            {
                return availableSize; 
            }

            var width = (SourceRectangle.HasValue) ? SourceRectangle.Value.Width : Texture.Width;
            var height = (SourceRectangle.HasValue) ? SourceRectangle.Value.Height : Texture.Height;
 
            // Example: with 200x100 available and a 400x400 source, the ratio is (0.5, 0.25) and
            // the scale is 0.25, giving 100x100. With 800x800 available, the scale of 2 is clamped
            // to 1 unless magnification is allowed.
            var ratio = availableSize / new Vector2(width, height);       
            var scale = Math.Min(ratio.X, ratio.Y);

            if (!AllowMagnification)
            {
                scale = Math.Min(scale, 1.0f);
            }

            // The result is the scaled image size alone, and the padding subtracted above is not
            // added back.
            return new Vector2(width, height) * scale;
        }
    }
}
