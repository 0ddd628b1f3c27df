using QuaviBex.Game;

namespace QuaviBex.UI.Controls
{
    /// <summary>
    /// Shows how far Value lies between Minimum and Maximum; the renderer fills its indicator to
    /// that fraction.
    /// </summary>
    public class ProgressBar : RangeBase
    {
        public static readonly GamePropertyMetadata<bool> IsIndeterminatePropertyMeta = GamePropertyDatabase.CreateProperty<bool>("IsIndeterminate", "Appearance", null, false);

        public ProgressBar()
        {
            Style = "ProgressBar";
        }

        /// <summary>
        /// Gets or sets a value indicating whether the indicator is a block moving with the value
        /// instead of a fill.
        /// </summary>
        public bool IsIndeterminate
        {
            get { return GetValue(IsIndeterminatePropertyMeta); }
            set { SetValue(IsIndeterminatePropertyMeta, value); }
        }
    }
}
