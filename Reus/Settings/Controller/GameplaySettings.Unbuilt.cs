/*
 * Stores one gameplay flag that controls pausing on overlay, starting as true.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using QuaviBex;

namespace Reus.Settings.Controller
{
    [Serializable]
    public class GameplaySettings : QuaviBex.Settings<GameplaySettings>
    {
        private bool pauseOnOverlay;

        /// <summary>
        /// XmlSerializer leaves this out when it equals true, which works because the constructor
        /// also sets true.
        /// </summary>
        [DefaultValue(true)]
        public bool PauseOnOverlay
        {
            get { return pauseOnOverlay; }
            set { pauseOnOverlay = value; }
        }

        public GameplaySettings()
        {
            this.PauseOnOverlay = true;
        }
    }
}
