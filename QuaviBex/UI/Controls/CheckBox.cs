/*
 * A toggle button styled as CheckBox whose toggle simply inverts IsChecked.
 */
namespace QuaviBex.UI.Controls
{
    public class CheckBox : ToggleButton
    {
        public CheckBox()
        {
            Style = "CheckBox";
        }

        protected override void OnToggle()
        {
            IsChecked = !IsChecked;
        }
    }
}
