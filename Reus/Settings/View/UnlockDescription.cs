namespace Reus.Settings.View
{
    /// <summary>
    /// Content-loaded text and icon of one unlock (Settings/View/UnlocksI18n), joined to the unlock
    /// of the same Name; Level and SubLevel order the unlocks in the menus.
    /// </summary>
    public class UnlockDescription
    {
        public string Name { get; set; }

        /// <summary>
        /// A localization key; null shows Name instead.
        /// </summary>
        public string DisplayName { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The sprite name in the achievement icon atlas.
        /// </summary>
        public string Icon { get; set; }

        public int Level { get; set; } = 1;

        public int SubLevel { get; set; }
    }
}
