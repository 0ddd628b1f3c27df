/*
 * Holds the single ControllerSettings object, which loads the unlock settings asset through the
 * given content manager during construction and exposes it as a swappable handle.
 */
using QuaviBex.Content;

namespace Reus.Controller {
    using Settings = Reus.Settings.Controller.UnlockSettings;

    public class ControllerSettings {
        public AssetHandle<Settings> UnlockSettings { get; private set; }
        private readonly ReferencedContentManager contentManager;

        public static ControllerSettings Instance { get; private set; }

        public ControllerSettings(ReferencedContentManager contentManager) {
            // A second construction throws, so Instance keeps pointing at the first object
            // created.
            if (Instance != null) {
                throw new System.Exception("Cannot create multiple ControllerSettings instances");
            }
            Instance = this;
            this.contentManager = contentManager;
            LoadSettings();
        }

        private void LoadSettings() {
            UnlockSettings = contentManager.LoadSwapable<Settings>("Settings/Controller/Unlocks");
        }
    }
}
