using QuaviBex.Game;

namespace QuaviBex.UI.Controls
{
    /// <summary>
    /// Holds one control as its Content, kept among its children, and can give it a style and
    /// clip it to the area inside the padding.
    /// </summary>
    public class ContentControl : UIControl
    {
        public static readonly GamePropertyMetadata<UIControl> ContentProperty = GamePropertyDatabase.CreateProperty<UIControl>("Content", "Common\u00A0Properties", null, null);
        public static readonly GamePropertyMetadata<string> ContentStylePropertyMeta = GamePropertyDatabase.CreateProperty<string>("ContentStyle", "Appearance", null, null);
        public static readonly GamePropertyMetadata<bool> ClipContentPropertyMeta = GamePropertyDatabase.CreateProperty<bool>("ClipContent", "Appearance", null, false);

        public ContentControl()
        {
            Style = "ContentControl";

            // The content is a child, so it loads, lays out and takes input with the others.
            Properties.Get(ContentProperty).Changed += (s, e) =>
            {
                if (e.OldValue != null)
                    Children.Remove(e.OldValue);

                if (e.NewValue != null)
                {
                    Children.Add(e.NewValue);
                    ApplyContentStyle();
                }
                InvalidateMeasure();
            };
            Properties.Get(ContentStylePropertyMeta).Changed += (s, e) => ApplyContentStyle();
        }

        public UIControl Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style given to the content; null or empty leaves the content's own.
        /// </summary>
        public string ContentStyle
        {
            get { return GetValue(ContentStylePropertyMeta); }
            set { SetValue(ContentStylePropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the content is drawn only inside ContentBounds.
        /// </summary>
        public bool ClipContent
        {
            get { return GetValue(ClipContentPropertyMeta); }
            set { SetValue(ClipContentPropertyMeta, value); }
        }

        /// <summary>
        /// Gets the area the content is clipped to: the actual bounds less the padding.
        /// </summary>
        public virtual RectangleF ContentBounds
        {
            get
            {
                var padding = Padding;
                return new RectangleF(ActualX + padding.X, ActualY + padding.Y, ActualWidth - padding.X - padding.Z, ActualHeight - padding.Y - padding.W);
            }
        }

        private void ApplyContentStyle()
        {
            if (Content != null && !string.IsNullOrEmpty(ContentStyle))
                Content.Style = ContentStyle;
        }
    }
}
