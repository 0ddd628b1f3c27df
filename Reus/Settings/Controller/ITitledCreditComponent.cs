using QuaviBex.Font;

namespace Reus.Settings.Controller
{
    /// <summary>
    /// Represents a component which can have a title in his height.
    /// </summary>
    public interface ITitledCreditComponent
    {
        /// <summary>
        /// Calculates the height with title.
        /// </summary>
        /// <param name="font">
        /// The font for a normal text.
        /// </param><param name="titleFont">
        /// The font for the title.
        /// </param>
        void CalculateHeight(Font font, Font titleFont);
    }
}
