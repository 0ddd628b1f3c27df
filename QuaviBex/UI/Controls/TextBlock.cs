using System;
using System.Text;
using Microsoft.Xna.Framework;
using QuaviBex.Game;

namespace QuaviBex.UI.Controls
{
    /// <summary>
    /// Plain text in one font, optionally wrapped at spaces to the width it is given. Fonts are
    /// built at Size * UIScale, so font pixels are divided by UIScale to get layout units.
    /// </summary>
    public class TextBlock : UIControl
    {
        public static readonly GamePropertyMetadata<string> TextPropertyMeta = GamePropertyDatabase.CreateProperty<string>("Text", "Common", null, string.Empty);
        public static readonly GamePropertyMetadata<bool> WrapTextPropertyMeta = GamePropertyDatabase.CreateProperty<bool>("WrapText", "Layout", null, false);
        public static readonly GamePropertyMetadata<bool> DrawDropShadowPropertyMeta = GamePropertyDatabase.CreateProperty<bool>("DrawDropShadow", "Appearance", null, false);
        public static readonly GamePropertyMetadata<Vector2> DropShadowOffsetPropertyMeta = GamePropertyDatabase.CreateProperty<Vector2>("DropShadowOffset", "Appearance", null, Vector2.One);

        // the size of VisualText in layout units, from the last measure.
        private Vector2 textSize;

        public TextBlock(string text = null)
        {
            Text = text ?? string.Empty;
            Style = "TextBlock";
            VisualText = string.Empty;
            Properties.Get(TextPropertyMeta).Changed += (s, e) => InvalidateMeasure();
            Properties.Get(WrapTextPropertyMeta).Changed += (s, e) => InvalidateMeasure();
            Properties.Get(FontPropertyMeta).Changed += (s, e) => InvalidateMeasure();
        }

        public string Text
        {
            get { return GetValue(TextPropertyMeta); }
            set { SetValue(TextPropertyMeta, value); }
        }

        public bool WrapText
        {
            get { return GetValue(WrapTextPropertyMeta); }
            set { SetValue(WrapTextPropertyMeta, value); }
        }

        public bool DrawDropShadow
        {
            get { return GetValue(DrawDropShadowPropertyMeta); }
            set { SetValue(DrawDropShadowPropertyMeta, value); }
        }

        public Vector2 DropShadowOffset
        {
            get { return GetValue(DropShadowOffsetPropertyMeta); }
            set { SetValue(DropShadowOffsetPropertyMeta, value); }
        }

        /// <summary>
        /// Gets the text as drawn, with the line breaks wrapping added.
        /// </summary>
        public string VisualText { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the text overflows the area inside the padding and is
        /// clipped to it when drawn.
        /// </summary>
        public bool VisualClip { get; private set; }

        protected override Vector2 OnMeasure(Vector2 availableSize)
        {
            var size = base.OnMeasure(availableSize);

            if (Screen == null)
                return size;

            var font = Screen.Renderer.GetFont(Font);
            var scale = Screen.UIScale;
            var padding = Padding;
            var fixedWidth = Width > 0 && Width != float.PositiveInfinity;
            var lineWidth = (fixedWidth ? Width : availableSize.X) - padding.X - padding.Z;

            var text = Text ?? string.Empty;
            VisualText = WrapText ? Wrap(font, text, lineWidth * scale) : text;
            textSize = VisualText.Length > 0 ? font.MeasureString(VisualText) / scale : Vector2.Zero;

            if (!fixedWidth)
                size.X = Math.Max(size.X, textSize.X + padding.X + padding.Z);

            if (!(Height > 0 && Height != float.PositiveInfinity))
                size.Y = Math.Max(size.Y, textSize.Y + padding.Y + padding.W);

            return size;
        }

        protected override void OnArrange(Vector2 position, Vector2 size)
        {
            base.OnArrange(position, size);

            var padding = Padding;
            VisualClip = textSize.X > size.X - padding.X - padding.Z || textSize.Y > size.Y - padding.Y - padding.W;
        }

        /// <summary>
        /// Breaks each line at the last space that keeps it within the width, in font pixels. A
        /// word wider than the width gets a line of its own.
        /// </summary>
        private static string Wrap(Font.Font font, string text, float width)
        {
            var result = new StringBuilder();

            foreach (var paragraph in text.Split('\n'))
            {
                if (result.Length > 0)
                    result.Append('\n');

                var line = string.Empty;
                foreach (var word in paragraph.Split(' '))
                {
                    var candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && font.MeasureWidth(candidate) > width)
                    {
                        result.Append(line).Append('\n');
                        candidate = word;
                    }

                    line = candidate;
                }

                result.Append(line);
            }

            return result.ToString();
        }
    }
}
