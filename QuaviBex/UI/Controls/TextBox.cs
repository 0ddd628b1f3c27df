using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using QuaviBex.Game;
using QuaviBex.Input;

namespace QuaviBex.UI.Controls
{
    /// <summary>
    /// Editable text. While focused it takes typed characters, Back, Delete, the arrow keys, Home,
    /// End and, with more than one line allowed, Enter. Dragging the mouse selects text, and typing
    /// replaces the selection. The text scrolls to keep the caret in view.
    /// </summary>
    public class TextBox : UIControl
    {
        public static readonly GamePropertyMetadata<string> TextPropertyMeta = GamePropertyDatabase.CreateProperty<string>("Text", "Common", null, string.Empty);
        public static readonly GamePropertyMetadata<int> MaxLengthPropertyMeta = GamePropertyDatabase.CreateProperty<int>("MaxLength", "Behavior", null, 0);
        public static readonly GamePropertyMetadata<int> MaxLinesPropertyMeta = GamePropertyDatabase.CreateProperty<int>("MaxLines", "Behavior", null, 1);
        public static readonly GamePropertyMetadata<Color> SelectionColorPropertyMeta = GamePropertyDatabase.CreateProperty<Color>("SelectionColor", "Appearance", null, new Color(51, 153, 255, 128));

        // the caret and the other end of the selection, as character indices.
        private int caret, anchor;
        private bool isSelecting;
        private Vector2 pointer;

        static TextBox()
        {
            OverrideDefaultValue(typeof(TextBox), FocusablePropertyMeta, true);
        }

        public TextBox()
        {
            Style = "TextBox";
            VisualText = string.Empty;
            VisualCaret = new Vector2(float.NaN);
            VisualSelectionBounds = new List<RectangleF>();

            // Text set from outside puts the caret at its end; edits here move it afterwards.
            Properties.Get(TextPropertyMeta).Changed += (s, e) =>
            {
                caret = anchor = Text.Length;
                InvalidateArrange();
            };
        }

        public string Text
        {
            get { return GetValue(TextPropertyMeta); }
            set { SetValue(TextPropertyMeta, value ?? string.Empty); }
        }

        /// <summary>
        /// Gets or sets the most characters the text may hold; 0 for no limit.
        /// </summary>
        public int MaxLength
        {
            get { return GetValue(MaxLengthPropertyMeta); }
            set { SetValue(MaxLengthPropertyMeta, value); }
        }

        /// <summary>
        /// Gets or sets the most lines the text may hold; 0 for no limit.
        /// </summary>
        public int MaxLines
        {
            get { return GetValue(MaxLinesPropertyMeta); }
            set { SetValue(MaxLinesPropertyMeta, value); }
        }

        public Color SelectionColor
        {
            get { return GetValue(SelectionColorPropertyMeta); }
            set { SetValue(SelectionColorPropertyMeta, value); }
        }

        public bool IsMultiline
        {
            get { return MaxLines != 1; }
        }

        public string VisualText { get; private set; }

        /// <summary>
        /// Gets the area inside the padding, which the text is clipped to.
        /// </summary>
        public RectangleF VisualClip { get; private set; }

        /// <summary>
        /// Gets how far the text is scrolled: left for one line, up for several.
        /// </summary>
        public float VisualOffset { get; private set; }

        /// <summary>
        /// Gets the top of the caret, or NaN before the first layout.
        /// </summary>
        public Vector2 VisualCaret { get; private set; }

        /// <summary>
        /// Gets one rectangle for each line of the selection.
        /// </summary>
        public List<RectangleF> VisualSelectionBounds { get; private set; }

        public void ClearSelection()
        {
            anchor = caret;
            InvalidateArrange();
        }

        protected override void OnCharacterPressed(char key)
        {
            if (!char.IsControl(key))
                Replace(key.ToString());
        }

        protected override bool OnKeyPressed(Keys key, bool repetition)
        {
            if (!IsFocused || !ActualIsEnabled)
                return false;

            var hasSelection = anchor != caret;
            switch (key)
            {
                case Keys.Back:
                    if (!hasSelection && caret > 0)
                        anchor = caret - 1;
                    Replace(string.Empty);
                    return true;
                case Keys.Delete:
                    if (!hasSelection && caret < Text.Length)
                        anchor = caret + 1;
                    Replace(string.Empty);
                    return true;
                case Keys.Enter:
                    if (!IsMultiline || (MaxLines > 0 && Text.Count(c => c == '\n') + 1 >= MaxLines))
                        return false;
                    Replace("\n");
                    return true;
                case Keys.Left:
                    MoveCaret(caret - 1);
                    return true;
                case Keys.Right:
                    MoveCaret(caret + 1);
                    return true;
                case Keys.Home:
                    MoveCaret(0);
                    return true;
                case Keys.End:
                    MoveCaret(Text.Length);
                    return true;
                default:
                    return false;
            }
        }

        protected override bool OnMousePressed(MouseButtons button, bool isDoubleClick)
        {
            if (button != MouseButtons.Left || !ActualIsEnabled)
                return false;

            isSelecting = true;
            MoveCaret(IndexAt(pointer));
            return true;
        }

        protected override void OnMouseReleased(MouseButtons button)
        {
            if ((button & MouseButtons.Left) != 0)
                isSelecting = false;
        }

        protected override void OnMouseMoved(Vector2 screenLocation, Vector2 localLocation)
        {
            pointer = screenLocation;

            if (isSelecting)
            {
                caret = IndexAt(pointer);
                InvalidateArrange();
            }
        }

        protected override void OnArrange(Vector2 position, Vector2 size)
        {
            base.OnArrange(position, size);

            if (Screen == null)
                return;

            var font = Screen.Renderer.GetFont(Font);
            var lineHeight = font.LineHeight / Screen.UIScale;
            var padding = Padding;
            VisualClip = new RectangleF(position.X + padding.X, position.Y + padding.Y, size.X - padding.X - padding.Z, size.Y - padding.Y - padding.W);
            VisualText = Text;

            // The text scrolls only as far as it takes to bring the caret back inside the box.
            var caretAt = Locate(font, caret);
            VisualOffset = IsMultiline
                ? MathHelper.Clamp(VisualOffset, caretAt.Y + lineHeight - VisualClip.Height, caretAt.Y)
                : MathHelper.Clamp(VisualOffset, caretAt.X + 2 - VisualClip.Width, caretAt.X);

            var origin = VisualClip.Location - (IsMultiline ? new Vector2(0, VisualOffset) : new Vector2(VisualOffset, 0));
            VisualCaret = origin + caretAt;

            VisualSelectionBounds.Clear();
            var end = Math.Max(anchor, caret);
            for (var lineStart = Math.Min(anchor, caret); lineStart < end;)
            {
                var lineEnd = Text.IndexOf('\n', lineStart);
                if (lineEnd < 0 || lineEnd > end)
                    lineEnd = end;

                var from = Locate(font, lineStart);
                var to = Locate(font, lineEnd);
                VisualSelectionBounds.Add(new RectangleF(origin.X + from.X, origin.Y + from.Y, to.X - from.X, lineHeight));
                lineStart = lineEnd + 1;
            }
        }

        // replaces the selection, or inserts at the caret, within MaxLength.
        private void Replace(string inserted)
        {
            var start = Math.Min(anchor, caret);
            var text = Text.Remove(start, Math.Abs(anchor - caret));

            if (MaxLength > 0)
                inserted = inserted.Substring(0, Math.Max(0, Math.Min(inserted.Length, MaxLength - text.Length)));

            Text = text.Insert(start, inserted);
            caret = anchor = start + inserted.Length;
            InvalidateArrange();
        }

        private void MoveCaret(int index)
        {
            caret = anchor = MathHelper.Clamp(index, 0, Text.Length);
            InvalidateArrange();
        }

        // the top left of the character at the index, from the text's origin, in layout units.
        private Vector2 Locate(Font.Font font, int index)
        {
            var before = Text.Substring(0, index);
            var lineStart = before.LastIndexOf('\n') + 1;
            var line = before.Count(c => c == '\n');
            return new Vector2(font.MeasureWidth(before.Substring(lineStart)), line * font.LineHeight) / Screen.UIScale;
        }

        // the index of the character boundary at or left of a point in layout units.
        private int IndexAt(Vector2 point)
        {
            var font = Screen.Renderer.GetFont(Font);
            var lines = Text.Split('\n');
            var origin = VisualCaret - Locate(font, caret);
            var line = MathHelper.Clamp((int)((point.Y - origin.Y) * Screen.UIScale / font.LineHeight), 0, lines.Length - 1);
            var x = (point.X - origin.X) * Screen.UIScale;

            var column = 0;
            while (column < lines[line].Length && font.MeasureWidth(lines[line].Substring(0, column + 1)) <= x)
                column++;

            return lines.Take(line).Sum(l => l.Length + 1) + column;
        }
    }
}
