using QuaviBex.Game;

namespace QuaviBex.UI.Controls
{
    /// <summary>
    /// A button with a checked state that each click toggles; what a toggle does is up to the
    /// derived button.
    /// </summary>
    public abstract class ToggleButton : ButtonBase
    {
        public static readonly GamePropertyMetadata<bool> IsCheckedPropertyMeta = GamePropertyDatabase.CreateProperty<bool>("IsChecked", "Common\u00A0Properties", null, false);

        protected ToggleButton()
        {
            Style = "ToggleButton";
        }

        public bool IsChecked
        {
            get { return GetValue(IsCheckedPropertyMeta); }
            set { SetValue(IsCheckedPropertyMeta, value); }
        }

        public override string VisualState
        {
            get { return IsChecked && ActualIsEnabled ? "Checked" : base.VisualState; }
        }

        /// <summary>
        /// The state is toggled before Click is raised, so Click handlers see the new state.
        /// </summary>
        public override void OnLeftClick()
        {
            OnToggle();
            base.OnLeftClick();
        }

        protected abstract void OnToggle();
    }
}
