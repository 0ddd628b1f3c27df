using System;
using Microsoft.Xna.Framework;
using QuaviBex.Game;

namespace QuaviBex.UI.Controls
{
    /// <summary>
    /// A thumb sliding along the longer side of the bar. Its length shows ViewportSize, the visible
    /// part of the content, and its place the value; dragging it moves the value.
    /// </summary>
    public class ScrollBar : RangeBase
    {
        public static readonly GamePropertyMetadata<float> ViewportSizePropertyMeta = GamePropertyDatabase.CreateProperty<float>("ViewportSize", "Common\u00A0Properties", null, 1f);

        private readonly Thumb thumb = new Thumb();

        public ScrollBar()
        {
            Style = "ScrollBar";
            Children.Add(thumb);

            Properties.Get(ValuePropertyMeta).Changed += (s, e) => InvalidateArrange();
            Properties.Get(MinimumPropertyMeta).Changed += (s, e) => InvalidateArrange();
            Properties.Get(MaximumPropertyMeta).Changed += (s, e) => InvalidateArrange();
            Properties.Get(ViewportSizePropertyMeta).Changed += (s, e) => InvalidateArrange();
            thumb.Properties.Get(Thumb.DragDeltaPropertyMeta).Changed += OnThumbDragged;
        }

        /// <summary>
        /// Gets or sets the visible part of the content, from 0 to 1.
        /// </summary>
        public float ViewportSize
        {
            get { return GetValue(ViewportSizePropertyMeta); }
            set { SetValue(ViewportSizePropertyMeta, value); }
        }

        protected override void OnArrange(Vector2 position, Vector2 size)
        {
            var padding = Padding;
            position += new Vector2(padding.X, padding.Y);
            size -= new Vector2(padding.X + padding.Z, padding.Y + padding.W);

            var vertical = size.Y > size.X;
            var track = vertical ? size.Y : size.X;
            var thickness = vertical ? size.X : size.Y;

            // The thumb is never shorter than the bar is thick. Example: a 200 long track showing
            // a quarter of the content with the value halfway gives a 50 long thumb at 75.
            var length = Math.Min(track, Math.Max(track * MathHelper.Clamp(ViewportSize, 0f, 1f), thickness));
            var offset = Maximum > Minimum ? (Value - Minimum) / (Maximum - Minimum) * (track - length) : 0f;

            if (vertical)
                thumb.Arrange(position + new Vector2(0f, offset), new Vector2(thickness, length));
            else
                thumb.Arrange(position + new Vector2(offset, 0f), new Vector2(length, thickness));
        }

        // The drag delta is measured from the thumb's centre, which follows the value at the next
        // arrange, so each delta is added once.
        private void OnThumbDragged(object sender, GamePropertyEventArgs<Vector2> e)
        {
            var vertical = ActualHeight > ActualWidth;
            var travel = vertical ? ActualHeight - Padding.Y - Padding.W - thumb.ActualHeight : ActualWidth - Padding.X - Padding.Z - thumb.ActualWidth;

            if (travel > 0)
                Value += (vertical ? e.NewValue.Y : e.NewValue.X) / travel * (Maximum - Minimum);
        }
    }
}
