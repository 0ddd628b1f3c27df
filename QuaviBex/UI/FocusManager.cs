using QuaviBex.Game;
using QuaviBex.UI.Controls;

namespace QuaviBex.UI
{
    /// <summary>
    /// Tracks the single focused control and the innermost focus scope that contains it.
    /// </summary>
    public class FocusManager
    {
        /// <summary>
        /// Each focus scope ancestor stores the last control focused inside it, so focusing the
        /// scope later can restore that control.
        /// </summary>
        private static readonly GamePropertyMetadata<UIControl> LastFocusedControlPropertyMeta =
            GamePropertyDatabase.CreateProperty<UIControl>("LastFocusedControl", "Behavior");

        /// <summary>
        /// Gets the control that currently has focus.
        /// </summary>
        public UIControl FocusedControl { get; private set; }

        /// <summary>
        /// Gets the active scope under which UI focus is controlled.
        /// </summary>
        public UIControl FocusScope { get; private set; }

        /// <summary>
        /// Sets the focus to the specified UI control.
        /// </summary>
        /// <param name="control">The UI control to receive focus.</param>
        /// <returns><c>true</c> if the specified control can have focus, otherwise <c>false</c>.</returns>
        public bool Focus(UIControl control)
        {
            if (control == null)
                return false;

            // Ignore focus if the control is disabled or hidden.
            if (!control.ActualIsEnabled || !control.ActualIsVisible)
                return false;

            // Check if we should try focusing one of the focus scope controls.
            if (!control.Focusable)
            {
                if (control.IsFocusScope)
                {
                    // The remembered control may now sit outside this scope. So success counts
                    // only if focus actually landed within it.
                    var lastFocused = control.GetValue(LastFocusedControlPropertyMeta);
                    if (Focus(lastFocused))
                    {
                        if (control.IsFocusWithin)
                            return true;
                    }
                }

                // Otherwise the first child, in order, that can take focus wins, searching
                // depth-first.
                foreach (UIControl child in control.Children)
                {
                    if (Focus(child))
                        return true;
                }

                return false;
            }

            // If this control already has focus we can abort now.
            if (control.IsFocused)
                return true;

            // Clear existing focused control.
            ClearFocus();

            FocusedControl = control;
            FocusedControl.IsFocused = true;
            // Reset so the walk below picks the nearest scope, not one left from the previous
            // focus.
            FocusScope = null;

            // Notify the parent controls that focus is inside of them.
            UIControl parent = control;
            while (parent != null)
            {
                if (parent.IsFocusScope)
                {
                    // Only the innermost scope becomes FocusScope, but every enclosing scope still
                    // records the control.
                    if (FocusScope == null)
                        FocusScope = parent;

                    parent.SetValue(LastFocusedControlPropertyMeta, FocusedControl);
                }

                parent.IsFocusWithin = true;
                parent = parent.VisualParent;
            }

            return true;
        }

        /// <summary>
        /// Clears the focused flags up the whole parent chain. The remembered last-focused controls
        /// stay, so scopes can restore them.
        /// </summary>
        public void ClearFocus()
        {
            if (FocusedControl == null)
                return;

            FocusedControl.IsFocused = false;

            UIControl parent = FocusedControl;
            while (parent != null)
            {
                parent.IsFocusWithin = false;
                parent = parent.VisualParent;
            }

            FocusedControl = null;
            FocusScope = null;
        }
    }
}
