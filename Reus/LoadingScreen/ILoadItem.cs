namespace Reus.LoadingScreen {
    /// <summary>
    /// Interface for an item that needs to be loaded.
    /// </summary>
    internal interface ILoadItem {

        /// <summary>
        /// Loads the item.
        /// </summary>
        void Load();
    }
}
