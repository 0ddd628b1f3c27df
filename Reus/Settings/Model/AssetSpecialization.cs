namespace Reus.Settings.Model
{
    /// <summary>
    /// Enum with various specific purposes for assets.
    /// </summary>
    public enum AssetSpecialization
    {
        /// <summary>
        /// Currently unused constant for small bushes, grass without seed bank, 
        /// upcoming flower bushes and other small plants.
        /// </summary>
        NoneSmall = 0,
        /// <summary>
        /// Currently used for ordinary trees.
        /// </summary>
        NoneMedium = 1,
        /// <summary>
        /// Currently used for big grass, big trees.
        /// </summary>
        NoneLarge = 2,
        /// <summary>
        /// Currently used for fruit trees and fruit bushes.
        /// </summary>
        Fruits = 3,
        /// <summary>
        /// Currently used for unevolved spirits.
        /// </summary>
        Spirit = 4,
        /// <summary>
        /// Used for herb trees.
        /// </summary>
        Herbs = 5,
        /// <summary>
        /// Used for amorphous cacti.
        /// </summary>
        Nest = 6
    }
}
