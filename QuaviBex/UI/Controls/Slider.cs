using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using QuaviBex.Input;

namespace QuaviBex.UI.Controls
{
    /// <summary>
    /// A value picked along the width: a press or drag puts it under the pointer, and while
    /// focused the arrow keys step it by SmallChange and the page keys by LargeChange.
    /// </summary>
    public class Slider : RangeBase
    {
        private bool isDragging;
        private float pointerX;

        static Slider()
        {
            OverrideDefaultValue(typeof(Slider), FocusablePropertyMeta, true);
        }

        public Slider()
        {
            Style = "Slider";
        }

        protected override bool OnMousePressed(MouseButtons button, bool isDoubleClick)
        {
            if (button != MouseButtons.Left || !ActualIsEnabled)
                return false;

            isDragging = true;
            SetValueAt(pointerX);
            return true;
        }

        protected override void OnMouseReleased(MouseButtons button)
        {
            if ((button & MouseButtons.Left) != 0)
                isDragging = false;
        }

        protected override void OnMouseMoved(Vector2 screenLocation, Vector2 localLocation)
        {
            pointerX = screenLocation.X;

            if (isDragging)
                SetValueAt(pointerX);
        }

        protected override bool OnKeyPressed(Keys key, bool repetition)
        {
            if (!IsFocused || !ActualIsEnabled)
                return false;

            switch (key)
            {
                case Keys.Left:
                    Value -= SmallChange;
                    return true;
                case Keys.Right:
                    Value += SmallChange;
                    return true;
                case Keys.PageDown:
                    Value -= LargeChange;
                    return true;
                case Keys.PageUp:
                    Value += LargeChange;
                    return true;
                default:
                    return false;
            }
        }

        // Maps the x position over the area inside the padding, where the renderer draws the
        // indicator, onto the range. Example: 50 into a 200 wide area over 0..1 gives 0.25.
        private void SetValueAt(float x)
        {
            var padding = Padding;
            var width = ActualWidth - padding.X - padding.Z;

            if (width > 0)
                Value = Minimum + MathHelper.Clamp((x - ActualX - padding.X) / width, 0f, 1f) * (Maximum - Minimum);
        }
    }
}
