namespace Reus.Settings.View
{
    public class LanguageSettings
    {
        /// <summary>
        /// The folder name under Settings/Localization, e.g. "en" or "pt-BR".
        /// </summary>
        public string Language { get; set; } = "en";

        /// <summary>
        /// Set when the player chose the language; otherwise it follows Steam's.
        /// </summary>
        public bool Overridden { get; set; }
    }
}
