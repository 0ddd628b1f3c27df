namespace Reus.Settings.Controller
{
    /// <summary>
    /// Settings for the unlock system.
    /// </summary>
    public class UnlockSettings
    {
        #region Public Fields

        /// <summary>
        /// Gets or sets the tree count at which the player gets new upgrade cards.
        /// </summary>
        public int InitialNumberOfTrees = 3;

        /// <summary>
        /// Gets or sets the initial number of trees gentle boost.
        /// </summary>
        public float InitialNumberOfTreesGentleBoost = 3;

        /// <summary>
        /// Gets or sets the tree count at which the enemy spawns first time.
        /// </summary>
        public int FirstPopulationSize = 3;

        /// <summary>
        /// Gets or sets the first power gain getting.
        /// </summary>
        public int FirstPopulationSizeGentleBoost = 3;

        /// <summary>
        /// Gets or sets the evil threshold to get a new card.
        /// </summary>
        public float FirstEvilThreshold;

        /// <summary>
        /// Gets or sets the tree count at which the enemy spawns second time.
        /// </summary>
        public int SecondPopulationSize = 3;

        /// <summary>
        /// Gets or sets the evil threshold to get a new card.
        /// </summary>
        public float SecondEvilThreshold;

        /// <summary>
        /// Gets or sets the tree count at which the enemy spawns third time.
        /// </summary>
        public int ThirdPopulationSize = 3;

        /// <summary>
        /// Gets or sets the third power gain getting.
        /// </summary>
        public float ThirdPopulationSizeGentleBoost;

        /// <summary>
        /// Gets or sets the tree count at which the enemy spawns fourth time.
        /// </summary>
        public float FourthPopulationSize = 3;

        /// <summary>
        /// Gets or sets the evil threshold to get a new card.
        /// </summary>
        public float FourthEvilThreshold = 3;

        /// <summary>
        /// Gets or sets the text to display.
        /// </summary>
        public string GentleBoostText1 = "";

        /// <summary>
        /// Gets or sets the description to display.
        /// </summary>
        public string GentleBoostDescription1 = "";

        /// <summary>
        /// Gets or sets the text to display.
        /// </summary>
        public string GentleBoostText2 = "";

        /// <summary>
        /// Gets or sets the description to display.
        /// </summary>
        public string GentleBoostDescription2 = "";

        /// <summary>
        /// Gets or sets the text to display.
        /// </summary>
        public string FireGiantUnlockedText = "";

        /// <summary>
        /// Gets or sets the description to display.
        /// </summary>
        public string FireGiantUnlockedDescription = "";

        /// <summary>
        /// Gets or sets the text to display.
        /// </summary>
        public string MountainGiantUnlockedText = "";

        /// <summary>
        /// Gets or sets the description to display.
        /// </summary>
        public string MountainGiantUnlockedDescription = "";

        /// <summary>
        /// Gets or sets the text to display.
        /// </summary>
        public string ForestGiantUnlockedText = "";

        /// <summary>
        /// Gets or sets the description to display.
        /// </summary>
        public string ForestGiantUnlockedDescription = "";

        /// <summary>
        /// Gets or sets the text to display.
        /// </summary>
        public string ZAPPUnlockedText = "";

        /// <summary>
        /// Gets or sets the description to display.
        /// </summary>
        public string ZAPPUnlockedDescription = "";

        /// <summary>
        /// Gets or sets the text to display.
        /// </summary>
        public string SpawnDangerUnlockedText = "";

        /// <summary>
        /// Gets or sets the description to display.
        /// </summary>
        public string SpawnDangerDescription = "";

        /// <summary>
        /// Gets or sets the text to display.
        /// </summary>
        public string WinTreeUnlockedText = "";

        /// <summary>
        /// Gets or sets the description to display.
        /// </summary>
        public string WinTreeDescription = "";

        /// <summary>
        /// Gets or sets the text to display.
        /// </summary>
        public string NewCometText = "";

        /// <summary>
        /// Gets or sets the description to display.
        /// </summary>
        public string NewCometDescription = "";
        #endregion
    }
}
