/*
 * Lays out a single option row: a header text on the left and the content control in a fixed-width
 * column on the right. The header is created in OnLoad from the text given to the constructor,
 * styled with HeaderStyle. OnArrange gives every other child the full rectangle, puts the header
 * at the top-left padding corner with its desired width, and right-aligns the content at
 * ContentSize wide, both inset vertically by the top and bottom padding.
 */
using Microsoft.Xna.Framework;
using QuaviBex;
using QuaviBex.Game;
using QuaviBex.UI.Controls;

namespace Reus.MainMenu
{
    class OptionControl : ContentControl
    {
        /// <summary>
        /// Style name applied to the header when it is created; defaults to "OptionControlHeader".
        /// </summary>
        public static readonly GamePropertyMetadata<string> HeaderStyleStylePropertyMeta = GamePropertyDatabase.CreateProperty<string>("HeaderStyle", null, null, "OptionControlHeader");
        /// <summary>
        /// Width of the right-hand content column, 400 by default.
        /// </summary>
        public static readonly GamePropertyMetadata<float> ContentSizePropertyMeta = GamePropertyDatabase.CreateProperty<float>("ContentSize", null, null, 400.0f);

        public float ContentSize { get { return GetValue<float>(ContentSizePropertyMeta); } set { SetValue<float>(ContentSizePropertyMeta, value); } }
        public string HeaderStyle { get { return GetValue<string>(HeaderStyleStylePropertyMeta); } set { SetValue<string>(HeaderStyleStylePropertyMeta, value); } }

        private string headerText;
        private RichTextBlock header;

        public OptionControl(string text)
        {
            headerText = text;
            Style = "OptionControl";
        }

        protected override void OnLoad()
        {
            base.OnLoad();
            header = new RichTextBlock(headerText);
            header.Style = HeaderStyle;
            Children.Add(header as GameObject);
        }

        protected override void OnArrange(Vector2 position, Vector2 size)
        {
            // Children other than the header and content, such as decorations, get the whole
            // unpadded rectangle.
            foreach (UIControl child in Children)
                if (child != Content && child != header)
                    UIControl.Arrange(child, position, size);

            var p = Padding;
            // Header may still be null if arrangement happens before OnLoad.
            if (header != null)
                UIControl.Arrange(header as UIControl, new Vector2(position.X + p.X, position.Y + p.Y), new Vector2(header.DesiredWidth, size.Y - (p.Y + p.W)));
            if (Content != null)
            {
                // Right-aligns the content: for a row at X 0 and 1000 wide, ContentSize 400 and
                // right padding 20, the content starts at X 580 and is 400 wide.
                position.X = position.X + size.X - (ContentSize + p.Z);
                position.Y = position.Y + p.Y;

                size.X = ContentSize;
                size.Y = size.Y - (p.Y + p.W);
                UIControl.Arrange(Content, position, size);
            }
        }
    }
}
