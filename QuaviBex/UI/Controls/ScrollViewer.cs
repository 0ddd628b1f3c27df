/*
 * ScrollViewer shows its content inside a clipped, padded area and shifts it by horizontal and
 * vertical offsets. Changing an offset re-arranges the control. After OnLoad, each offset is kept
 * in step with an optional ScrollBar child in both directions. OnMeasure measures the content
 * without a size limit on every axis that is not Disabled and keeps the result as
 * ExtendWidth/ExtendHeight. OnArrange then uses those extents to decide whether each bar shows, to
 * set its range and the viewport size, and to place the content, while the mouse wheel moves
 * VerticalOffset within the scrollable range.
 */
namespace QuaviBex.UI.Controls
{
    using Game;
    using Microsoft.Xna.Framework;
    using System;
    using Input;
    using System.Linq;

    public class ScrollViewer : ContentControl
    {
        /// <summary>
        /// Auto shows the horizontal bar only when the content is wider than the viewport and
        /// Visible always shows it. Hidden hides the bar but still shifts the content by
        /// HorizontalOffset, while Disabled hides it and makes the content take the viewport width
        /// with no shift.
        /// </summary>
        public static readonly GamePropertyMetadata<ScrollBarVisibility> HorizontalScrollBarVisibilityPropertyMeta = GamePropertyDatabase.CreateProperty<ScrollBarVisibility>(
            "HorizontalScrollBarVisiblity",
            defaultValue: ScrollBarVisibility.Auto);

        /// <summary>
        /// Follows the same rules on the vertical axis; a Disabled value here also turns off
        /// mouse-wheel scrolling.
        /// </summary>
        public static readonly GamePropertyMetadata<ScrollBarVisibility> VerticalScrollBarVisibilityPropertyMeta = GamePropertyDatabase.CreateProperty<ScrollBarVisibility>(
            "VerticalScrollBarVisibility",
            defaultValue: ScrollBarVisibility.Auto);

        /// <summary>
        /// Amount subtracted from the content's X position in OnArrange, unless horizontal
        /// visibility is Disabled.
        /// </summary>
        public static readonly GamePropertyMetadata<float> HorizontalOffsetPropertyMeta = GamePropertyDatabase.CreateProperty<float>("HorizontalOffset", defaultValue: 0f);
        
        public static readonly GamePropertyMetadata<float> VerticalOffsetPropertyMeta = GamePropertyDatabase.CreateProperty<float>("VerticalOffset", defaultValue: 0f);

        /// <summary>
        /// Style for the horizontal bar, read only in OnLoad; a null or empty value means no bar is
        /// created, and a later change invalidates measure but does not create, remove or restyle a
        /// bar.
        /// </summary>
        public static readonly GamePropertyMetadata<string> HorizontalScrollBarStylePropertyMeta = GamePropertyDatabase.CreateProperty<string>(
            "HorizontalScrollBarStyle",
            defaultValue: "HorizontalScrollBar");

        public static readonly GamePropertyMetadata<string> VerticalScrollBarStylePropertyMeta = GamePropertyDatabase.CreateProperty<string>(
            "VerticalScrollBarStyle",
            defaultValue: "VerticalScrollBar");

        /// <summary>
        /// Null when the matching style was empty at load; code outside OnLoad checks for null
        /// before using these.
        /// </summary>
        private ScrollBar horizontalScrollBar;
        private ScrollBar verticalScrollBar;
        /// <summary>
        /// Padded area minus any visible scroll bars, recomputed on every OnArrange and exposed
        /// through ContentBounds.
        /// </summary>
        private RectangleF contentBounds;

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return GetValue(HorizontalScrollBarVisibilityPropertyMeta); }
            set { SetValue(HorizontalScrollBarVisibilityPropertyMeta, value); }
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return GetValue(VerticalScrollBarVisibilityPropertyMeta); }
            set { SetValue(VerticalScrollBarVisibilityPropertyMeta, value); }
        }

        public float HorizontalOffset
        {
            get { return GetValue(HorizontalOffsetPropertyMeta); }
            set { SetValue(HorizontalOffsetPropertyMeta, value); }
        }

        public float VerticalOffset
        {
            get { return GetValue(VerticalOffsetPropertyMeta); }
            set { SetValue(VerticalOffsetPropertyMeta, value); }
        }

        public string HorizontalScrollBarStyle
        {
            get { return GetValue(HorizontalScrollBarStylePropertyMeta); }
            set { SetValue(HorizontalScrollBarStylePropertyMeta, value); }
        }

        public string VerticalScrollBarStyle
        {
            get { return GetValue(VerticalScrollBarStylePropertyMeta); }
            set { SetValue(VerticalScrollBarStylePropertyMeta, value); }
        }

        /// <summary>
        /// Content's desired width from the last measure, or 0 without content; OnArrange compares
        /// it with the viewport width for Auto visibility and the scroll range.
        /// </summary>
        public float ExtendWidth { get; private set; }

        public float ExtendHeight { get; private set; }

        /// <summary>
        /// Width left for content after padding and a visible vertical bar, set by OnArrange and
        /// used as the wheel's clamp bound.
        /// </summary>
        public float ViewportWidth { get; private set; }

        public float ViewportHeight { get; private set; }

        public override RectangleF ContentBounds
        {
            get { return contentBounds; }
        }

        /// <summary>
        /// An offset only moves the content, so a re-arrange is enough, while a style change can
        /// alter the bars' sizes and so invalidates measure.
        /// </summary>
        public ScrollViewer()
        {
            Style = "ScrollViewer";
            ClipContent = true;
            Properties.Get(HorizontalOffsetPropertyMeta).Changed += (s, e) => { InvalidateArrange(); };
            Properties.Get(VerticalOffsetPropertyMeta).Changed += (s, e) => { InvalidateArrange(); };
            Properties.Get(HorizontalScrollBarStylePropertyMeta).Changed += (s, e) => { InvalidateMeasure(); };
            Properties.Get(VerticalScrollBarStylePropertyMeta).Changed += (s, e) => { InvalidateMeasure(); };
        }

        /// <summary>
        /// For each non-empty style this creates a ScrollBar, starts it at the current offset, adds
        /// it as a child and then links the two values: an offset change sets the bar's Value, and
        /// moving the bar writes the offset back.
        /// </summary>
        protected override void OnLoad()
        {
            base.OnLoad();

            var hsbStyle = HorizontalScrollBarStyle;
            if (!string.IsNullOrEmpty(hsbStyle))
            {
                horizontalScrollBar = new ScrollBar();
                horizontalScrollBar.Style = hsbStyle;
                horizontalScrollBar.Value = HorizontalOffset;
                Children.Add(horizontalScrollBar);

                // NOTE: default height
                if (float.IsNaN(horizontalScrollBar.Height))
                {
                    horizontalScrollBar.Height = 16f;
                }

                // Bind scroll bar's values
                Properties.Get(HorizontalOffsetPropertyMeta).Changed += (s, e) =>
                {
                    horizontalScrollBar.Value = e.CoercedValue;
                };

                horizontalScrollBar.Properties.Get(RangeBase.ValuePropertyMeta).Changed += (s, e) =>
                {
                    HorizontalOffset = e.CoercedValue;
                };
            }

            var vsbStyle = VerticalScrollBarStyle;
            if (!string.IsNullOrEmpty(vsbStyle))
            {
                verticalScrollBar = new ScrollBar();
                verticalScrollBar.Style = vsbStyle;
                verticalScrollBar.Value = VerticalOffset;
                Children.Add(verticalScrollBar);

                // NOTE: default width
                if (float.IsNaN(verticalScrollBar.Width))
                {
                    verticalScrollBar.Width = 16f;
                }

                // Bind scroll bar's values
                Properties.Get(VerticalOffsetPropertyMeta).Changed += (s, e) =>
                {
                    verticalScrollBar.Value = e.CoercedValue;
                };

                verticalScrollBar.Properties.Get(RangeBase.ValuePropertyMeta).Changed += (s, e) =>
                {
                    VerticalOffset = e.CoercedValue;
                };
            }
        }

        /// <summary>
        /// Returns the fixed size on any axis with a finite positive Width or Height, otherwise the
        /// largest child need including padding; it also records the content extent that OnArrange
        /// relies on.
        /// </summary>
        protected override Vector2 OnMeasure(Vector2 availableSize)
        {
            var width = Width;
            var height = Height;
            // NaN fails both comparisons, so an unset Width counts as not fixed; so do zero and
            // infinity.
            var hasFixedWidth = width > 0f && width < float.PositiveInfinity;
            var hasFixedHeight = height > 0f && height < float.PositiveInfinity;
            var hasContent = Content != null;

            // Fit into width
            if (hasFixedWidth && width < availableSize.X)
            {
                availableSize.X = width;
            }

            // Fit into height
            if (hasFixedHeight && height < availableSize.Y)
            {
                availableSize.Y = height;
            }

            var hsbVisibility = HorizontalScrollBarVisibility;
            var vsbVisibility = VerticalScrollBarVisibility;

            // Ignore scroll bar measurements if needed
            if (hsbVisibility != ScrollBarVisibility.Disabled)
            {
                availableSize.X = float.PositiveInfinity;
            }

            if (vsbVisibility != ScrollBarVisibility.Disabled)
            {
                availableSize.Y = float.PositiveInfinity;
            }

            // Measure other children (expect scroll bar)
            foreach (var child in Children.OfType<UIControl>())
            {
                if (child != horizontalScrollBar && child != verticalScrollBar && child != Content)
                {
                    child.Measure(availableSize);
                }
            }

            var padding = Padding;

            // If there is content, fill the size to its need
            if (hasContent)
            {
                // Padding taken from infinity leaves infinity; only a Disabled axis passes a
                // finite, padded-down size to the content.
                availableSize.X -= (padding.X + padding.Z);
                availableSize.Y -= (padding.Y + padding.W);

                Content.Measure(availableSize);

                // Keep desired size in case they are NaN after measure
                ExtendWidth = Content.DesiredWidth;
                ExtendHeight = Content.DesiredHeight;
            }

            // No content bound, extend is 0
            else
            {
                ExtendWidth = 0;
                ExtendHeight = 0;
            }

            // Compose final size
            var size = new Vector2(padding.X + padding.Z, padding.Y + padding.W);

            // With fixed size
            if (hasFixedWidth)
            {
                size.X = width;
            }

            // Based on children
            else
            {
                // Scroll bars count through their last measured size and are compared rather than
                // added, e.g. padding 4+4, content 100 and a vertical bar 16 give max(8, 16, 108)
                // = 108.
                foreach (var child in Children.OfType<UIControl>())
                {
                    if (child != Content)
                    {
                        size.X = Math.Max(size.X, child.DesiredWidth);
                    }
                    else
                    {
                        size.X = Math.Max(size.X, padding.X + child.DesiredWidth + padding.Z);
                    }
                }
            }

            // With fixed size
            if (hasFixedHeight)
            {
                size.Y = height;
            }

            // Based on children
            else
            {
                // Same composition as the width, using heights and top/bottom padding.
                foreach (var child in Children.OfType<UIControl>())
                {
                    if (child != Content)
                    {
                        size.Y = Math.Max(size.Y, child.DesiredHeight);
                    }
                    else
                    {
                        size.Y = Math.Max(size.Y, padding.Y + child.DesiredHeight + padding.W);
                    }
                }
            }

            return size;
        }

        /// <summary>
        /// Places the scroll bars along the bottom and right edges inside the padding, shrinks the
        /// viewport by the visible bars, and positions the content shifted by the offsets.
        /// </summary>
        protected override void OnArrange(Vector2 position, Vector2 size)
        {
            var padding = Padding;
            // offset is the top-left of the padded area, and oSize is its size before any scroll
            // bar is taken out.
            var offset = new Vector2(position.X + padding.X, position.Y + padding.Y);
            var oSize = new Vector2(size.X - padding.X - padding.Z, size.Y - padding.Y - padding.W);
            var hsbVisibility = HorizontalScrollBarVisibility;
            var vsbVisibility = VerticalScrollBarVisibility;
            var isHsbHidden = hsbVisibility == ScrollBarVisibility.Disabled || hsbVisibility == ScrollBarVisibility.Hidden;
            var isVsbHidden = vsbVisibility == ScrollBarVisibility.Disabled || vsbVisibility == ScrollBarVisibility.Hidden;

            // Visibility is reset from the setting first, so a bar hidden by an earlier Auto
            // decision can reappear.
            if (horizontalScrollBar != null)
            {
                horizontalScrollBar.IsVisible = !isHsbHidden;
            }

            if (verticalScrollBar != null)
            {
                verticalScrollBar.IsVisible = !isVsbHidden;
            }

            // Measure horizontal scroll bar visibility
            if (!isHsbHidden && horizontalScrollBar != null)
            {
                // Auto shows the bar only when the extent exceeds the padded size, e.g. content
                // 300 wide in a 200 wide area turns it on; the bar is measured so its
                // DesiredHeight is ready for the next step.
                horizontalScrollBar.IsVisible = hsbVisibility == ScrollBarVisibility.Visible || ExtendWidth > oSize.X;
                horizontalScrollBar.Measure(size);
            }

            // Measure vertical scroll bar visibility
            if (!isVsbHidden && verticalScrollBar != null)
            {
                // This decision is made against the padded height before a horizontal bar takes
                // its space from it.
                verticalScrollBar.IsVisible = vsbVisibility == ScrollBarVisibility.Visible || ExtendHeight > oSize.Y;
                verticalScrollBar.Measure(size);
            }

            // Adjust bounds for scroll bars which are visibles
            if (horizontalScrollBar != null && horizontalScrollBar.IsVisible)
            {
                // Rebuilt from size rather than subtracted from oSize, so it gives the padded
                // height minus the bar's height.
                oSize.Y = size.Y - padding.Y - padding.W - horizontalScrollBar.DesiredHeight;
            }

            if (verticalScrollBar != null && verticalScrollBar.IsVisible)
            {
                oSize.X = size.X - padding.X - padding.Z - verticalScrollBar.DesiredWidth;
            }

            // Arrange horizontal scroll bar
            if (horizontalScrollBar != null && horizontalScrollBar.IsVisible)
            {
                horizontalScrollBar.Minimum = 0f;
                // The range runs from 0 to the hidden part of the content, and ViewportSize is the
                // visible fraction capped at 1, e.g. extent 300 and viewport 184 give Maximum 116
                // and ViewportSize about 0.61.
                horizontalScrollBar.Maximum = Math.Max(0f, ExtendWidth - oSize.X);
                horizontalScrollBar.ViewportSize = Math.Min(1f, oSize.X / ExtendWidth);
                horizontalScrollBar.Measure(size);
                // Sits at the bottom inside the padding and spans only the viewport width, which
                // leaves the corner under a visible vertical bar empty.
                horizontalScrollBar.Arrange(
                        new Vector2(offset.X, position.Y + size.Y - padding.W - horizontalScrollBar.DesiredHeight),
                        new Vector2(oSize.X, horizontalScrollBar.DesiredHeight)
                        );
            }

            // Arrange vertical scroll bar
            if (verticalScrollBar != null && verticalScrollBar.IsVisible)
            {
                verticalScrollBar.Minimum = 0f;
                verticalScrollBar.Maximum = Math.Max(0f, ExtendHeight - oSize.Y);
                verticalScrollBar.ViewportSize = Math.Min(1f, oSize.Y / ExtendHeight);
                verticalScrollBar.Measure(size);
                // Sits at the right inside the padding and spans only the viewport height.
                verticalScrollBar.Arrange(
                    new Vector2(position.X + size.X - padding.Z - verticalScrollBar.DesiredWidth, offset.Y),
                    new Vector2(verticalScrollBar.DesiredWidth, oSize.Y)
                    );
            }

            // Calculate actual content area and viewport bounds
            contentBounds = new RectangleF(offset.X, offset.Y, oSize.X, oSize.Y);
            ViewportWidth = oSize.X;
            ViewportHeight = oSize.Y;

            // Arrange content with its desired size
            var content = Content;

            if (content == null)
            {
                return;
            }

            // Starts from the content's own desired size, which on a scrollable axis is its
            // unbounded natural size.
            var cSize = new Vector2(content.DesiredWidth, content.DesiredHeight);

            // Change in order to fit horizontal width if the scroll bar is unavaible
            if (hsbVisibility == ScrollBarVisibility.Disabled)
            {
                // With no scrolling on this axis, the content is forced to the viewport width and
                // is not shifted.
                cSize.X = oSize.X;
            }

            // Change offset according to horizontal scroll bar visibility and value
            else
            {
                // Moving the content left by the offset brings later parts into the viewport;
                // ClipContent hides what falls outside.
                offset.X -= HorizontalOffset;
            }

            // Change in order to fit vertical height if the scroll bar is unavaible
            if (vsbVisibility == ScrollBarVisibility.Disabled)
            {
                cSize.Y = oSize.Y;
            }

            // Change offset according to vertical scroll bar visibility and value
            else
            {
                offset.Y -= VerticalOffset;
            }

            // Extend horizontal width
            if (content.HorizontalAlignment == HorizontalAlignment.Stretch)
            {
                // Stretch content fills at least the viewport but keeps a larger natural size, so
                // it can still scroll.
                cSize.X = Math.Max(cSize.X, oSize.X);
            }

            // Extend vertical height
            if (content.VerticalAlignment == VerticalAlignment.Stretch)
            {
                cSize.Y = Math.Max(cSize.Y, oSize.Y);
            }

            content.Arrange(offset, cSize);
        }

        /// <summary>
        /// Positive ticks lower VerticalOffset by ticks × 3 × SmallChange, e.g. 1 tick with
        /// SmallChange 10 moves from 50 to 20. The result is clamped between 0 and ExtendHeight −
        /// ViewportHeight. The method returns true only when it set the offset; it returns false
        /// for zero ticks, a Disabled vertical setting or no vertical bar.
        /// </summary>
        protected override bool OnMouseWheelRotated(float ticks)
        {
            if (ticks != 0f && VerticalScrollBarVisibility != ScrollBarVisibility.Disabled
                && verticalScrollBar != null)
            {
                var linesPerNotch = 3; // MonoGame exposes no lines-per-notch setting; 3 is the usual default.
                var change = ticks * linesPerNotch;
                change *= verticalScrollBar.SmallChange;
                change = this.VerticalOffset - change;
                change = MathHelper.Clamp(change, 0, this.ExtendHeight - this.ViewportHeight);
                this.VerticalOffset = change;
                return true;
            }

            return false;
        }
    }
}
