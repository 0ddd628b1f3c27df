namespace Reus.Settings.Controller
{
    /// <summary>
    /// Available align types for credits.
    /// </summary>
    public enum CreditsAlignment
    {
        /// <summary>
        /// Align to left.
        /// </summary>
        Left, 

        /// <summary>
        /// Align centered.
        /// </summary>
        Center, 

        /// <summary>
        /// Align to right.
        /// </summary>
        Right
    }
}
