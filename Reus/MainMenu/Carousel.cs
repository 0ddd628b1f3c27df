/*
 * Shows one child at a time, with optional previous and next buttons on either side. OnLoad
 * creates the buttons from the two style properties, and they step SelectedChildIndex with
 * wraparound. A change handler clamps the index to the child range and requests a new arrange.
 * Measure and arrange reserve the button widths at the edges and give each child the same padded
 * middle area, with only the selected child visible.
 */
using System;
using Microsoft.Xna.Framework;
using QuaviBex.Game;
using QuaviBex.UI.Controls;

namespace Reus.MainMenu
{
    internal class Carousel : Panel
    {
        public static readonly GamePropertyMetadata<string> LeftButtonStylePropertyMeta = GamePropertyDatabase.CreateProperty("LeftButtonStyle", null, null, @"CarouselLeft");

        public static readonly GamePropertyMetadata<string> RightButtonStylePropertyMeta = GamePropertyDatabase.CreateProperty("RightButtonStyle", null, null, @"CarouselRight");

        public static readonly GamePropertyMetadata<int> SelectedChildIndexPropertyMeta = GamePropertyDatabase.CreateProperty("SelectedChildIndex", null, null, 0);

        public string LeftButtonStyle
        {
            get { return GetValue<string>(LeftButtonStylePropertyMeta); }

            set { SetValue(LeftButtonStylePropertyMeta, value); }
        }

        public string RightButtonStyle
        {
            get { return GetValue<string>(RightButtonStylePropertyMeta); }

            set { SetValue(RightButtonStylePropertyMeta, value); }
        }

        public int SelectedChildIndex
        {
            get { return GetValue<int>(SelectedChildIndexPropertyMeta); }

            set { SetValue(SelectedChildIndexPropertyMeta, value); }
        }

        public UIControl SelectedChild
        {
            get { return this.VisualChildren[SelectedChildIndex]; }
        }

        public bool IsContentEnabled { get; set; }

        public override string VisualState
        {
            get
            {
                // A disabled carousel reports the "Grayed" visual state whatever the base state
                // is.
                if (!IsContentEnabled)
                {
                    return "Grayed";
                }

                return base.VisualState;
            }
        }

        public Carousel()
        {
            Style = "Carousel";
            IsContentEnabled = true;

            // Clamps any assigned index into 0..Count-1. For example, 5 with three children
            // becomes 2, and -1 becomes 0; with no children the result is 0.
            Properties.Get(SelectedChildIndexPropertyMeta).Changing += (s, e) => { e.CoercedValue = Math.Max(Math.Min(e.NewValue, VisualChildren.Count - 1), 0); };

            // Arrange decides which child is visible, so a new index needs a fresh arrange before
            // it shows.
            Properties.Get(SelectedChildIndexPropertyMeta).Changed += (s, e) => { InvalidateArrange(); };
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            string pathButtonLeftStyle = LeftButtonStyle;
            // A null or empty style leaves that button out, and measure and arrange then skip it.
            if (!string.IsNullOrEmpty(pathButtonLeftStyle))
            {
                left = new Button { Style = pathButtonLeftStyle };
                left.Click += OnLeftClicked;
                Children.Add(left);
            }

            string pathButtonRightStyle = RightButtonStyle;
            if (!string.IsNullOrEmpty(pathButtonRightStyle))
            {
                right = new Button { Style = pathButtonRightStyle };
                right.Click += OnRightClicked;
                Children.Add(right);
            }
        }

        private void OnRightClicked(object sender, EventArgs e)
        {
            // Wraps forward: with three children, index 2 goes to 0.
            SelectedChildIndex = (SelectedChildIndex + 1) % VisualChildren.Count;
        }

        private void OnLeftClicked(object sender, EventArgs e)
        {
            // Adding Count before the modulo keeps the result non-negative, so index 0 goes to
            // Count-1.
            SelectedChildIndex = (SelectedChildIndex - 1 + VisualChildren.Count) % VisualChildren.Count;
        }

        private Button left;
        private Button right;

        /// <summary>
        /// Width adds both buttons, the padding and the widest child. Height is the larger of the
        /// tallest button and the tallest child plus padding. The right button is measured against
        /// the width left after the left button. Padding is read as X left, Y top, Z right, W
        /// bottom.
        /// </summary>
        protected override Vector2 OnMeasure(Vector2 availableSize)
        {
            Vector2 maximum = Vector2.Zero;

            if (left != null)
            {
                left.Measure(availableSize);
                maximum.X += left.DesiredWidth;
                maximum.Y = Math.Max(maximum.Y, left.DesiredHeight);
            }

            if (right != null)
            {
                right.Measure(new Vector2(availableSize.X - maximum.X, availableSize.Y));
                maximum.X += right.DesiredWidth;
                maximum.Y = Math.Max(maximum.Y, right.DesiredHeight);
            }

            Vector4 padding = Padding;
            availableSize.X -= maximum.X + padding.X + padding.Z;
            availableSize.Y -= padding.Y + padding.W;

            Vector2 childMaximum = Vector2.Zero;
            foreach (UIControl child in VisualChildren)
            {
                child.Measure(availableSize);
                childMaximum.X = Math.Max(childMaximum.X, child.DesiredWidth);
                childMaximum.Y = Math.Max(childMaximum.Y, child.DesiredHeight);
            }

            return new Vector2(maximum.X + padding.X + padding.Z + childMaximum.X, Math.Max(maximum.Y, padding.Y + padding.W + childMaximum.Y));
        }

        protected override void OnArrange(Vector2 position, Vector2 size)
        {
            if (left != null)
            {
                // The buttons span the full height at the two edges; their actual sizes after this
                // arrange define the content area between them.
                Arrange(left, position, new Vector2(left.DesiredWidth, size.Y));
            }

            if (right != null)
            {
                Arrange(right, new Vector2(position.X + size.X - right.DesiredWidth, position.Y), new Vector2(right.DesiredWidth, size.Y));
            }

            Vector4 padding = Padding;
            Vector2 leftSize = left != null ? new Vector2(left.ActualWidth, left.ActualHeight) : Vector2.Zero;
            Vector2 rightSize = right != null ? new Vector2(right.ActualWidth, right.ActualHeight) : Vector2.Zero;
            position.X += leftSize.X + padding.X;
            position.Y += padding.Y;
            size.X -= leftSize.X + rightSize.X + padding.X + padding.Z;
            size.Y -= padding.Y + padding.W;

            int selectedChildIndex = SelectedChildIndex;
            // Each child gets the same content rectangle, so children overlap and the index alone
            // decides which one shows.
            for (int i = 0; i < VisualChildren.Count; i++)
            {
                UIControl child = VisualChildren[i];
                child.IsVisible = i == selectedChildIndex;
                Arrange(child, position, size);
            }
        }
    }
}
