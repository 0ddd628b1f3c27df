/*
 * Turns left-button drags into a DragDelta vector that others can read while IsDragging is true.
 * Before a press, each mouse move records the pointer's offset from the thumb's center. Once the
 * left button is down, later moves report how far the pointer has shifted from that stored offset,
 * again measured from the current center. Releasing the left button zeroes the delta and ends the
 * drag.
 */
using QuaviBex.Game;
using QuaviBex.Input;
using Microsoft.Xna.Framework;

namespace QuaviBex.UI.Controls
{
    internal class Thumb : UIControl
    {
        public static readonly GamePropertyMetadata<bool> IsDraggingPropertyMeta = GamePropertyDatabase.CreateProperty<bool>("IsDragging", "Default", null, false);

        public static readonly GamePropertyMetadata<Vector2> DragDeltaPropertyMeta = GamePropertyDatabase.CreateProperty<Vector2>("DragDelta", "Default", null, Vector2.Zero);

        /// <summary>
        /// Checked in order, so a disabled thumb never shows Dragging and dragging wins over hover;
        /// focus on the visual parent also counts as Focused.
        /// </summary>
        public override string VisualState
        {
            get
            {
                if (!ActualIsEnabled) return "Disabled";
                if (IsDragging) return "Dragging";
                if (IsMouseOver) return "MouseOver";
                if (IsFocused || (VisualParent != null && VisualParent.IsFocused)) return "Focused";
                return "Default";
            }
        }

        public bool IsDragging
        {
            get { return GetValue(IsDraggingPropertyMeta); }
            set { SetValue(IsDraggingPropertyMeta, value); }
        }

        public Vector2 DragDelta
        {
            get { return GetValue(DragDeltaPropertyMeta); }
            set { SetValue(DragDeltaPropertyMeta, value); }
        }

        public Thumb()
        {
            Style = "Thumb";
        }

        /// <summary>
        /// Pointer position relative to the thumb's center at the last move before dragging began;
        /// it stays fixed while IsDragging is true.
        /// </summary>
        private Vector2 offset;

        protected override void OnMouseMoved(Vector2 screenLocation, Vector2 localLocation)
        {
            if (!IsDragging)
            {
                offset = screenLocation - new Vector2(ActualX + ActualWidth / 2f, ActualY + ActualHeight / 2f);
                return;
            }

            // Example: with the center at (50,50), a pre-press pointer at (55,50) gives offset
            // (5,0); a dragging move to (65,52) with the center unchanged gives DragDelta (10,2).
            var offs = screenLocation - new Vector2(ActualX + ActualWidth / 2f, ActualY + ActualHeight / 2f);
            DragDelta = offs - offset;
        }

        protected override bool OnMousePressed(MouseButtons button, bool isDoubleClick)
        {
            if (button == MouseButtons.Left)
            {
                IsDragging = true;
                DragDelta = Vector2.Zero;
                return true;
            }
            return base.OnMousePressed(button, isDoubleClick);
        }

        protected override void OnMouseReleased(MouseButtons button)
        {
            if (button == MouseButtons.Left)
            {
                // The delta is zeroed before IsDragging turns false, and the base handler runs for
                // every button.
                DragDelta = Vector2.Zero;
                IsDragging = false;
            }
            base.OnMouseReleased(button);
        }
    }
}
