using QuaviBex.UI.Controls;

namespace Reus.View.UI.Global
{
    /// <summary>
    /// Use this class as a base for all list container controls that react to open/close.
    /// For instance, this should be used for open/close of stat window.
    /// Not for tooltips or attached panels. Make a more precise control.
    /// </summary>
    internal class ListContainerControl : UIControl
    {
        public ListContainerControl()
            : base()
        {
            // Starts fully transparent and hidden so the list appears only once its opacity is
            // raised.
            this.Style = "GlobalUI.ListContainerControl";
            this.Opacity = 0f;
            this.IsVisible = false;

            this.Properties.Get(OpacityPropertyMeta).Changed += (s, e) =>
                {
                    // Visibility follows the coerced opacity, so the control leaves layout and
                    // input as soon as a fade out reaches zero.
                    IsVisible = e.CoercedValue > 0;
                };
        }
    }
}
