/*
 * Keeps two gameplay options, pausing on overlays and spoiler tooltips, which default to on and
 * off.
 */
using System;
using System.ComponentModel;

namespace Reus.Settings.Controller
{
    [Serializable]
    public class GameplaySettings : QuaviBex.Settings<GameplaySettings>
    {
        [DefaultValue(true)]
        public bool PauseOnOverlay { get; set; }
        [DefaultValue(false)]
        public bool SpoilerTooltips { get; set; }
        public GameplaySettings()
        {
            // DefaultValue only describes the default value, so this assignment is what makes a
            // new instance start with PauseOnOverlay true.
            PauseOnOverlay = true;
        }
    }
}
