using System.ComponentModel;

namespace Reus.Settings.View
{
    public class AudioSettings : QuaviBex.Settings<AudioSettings>
    {
        /// <summary>
        /// The options menu's slider position, 0 to 1.
        /// </summary>
        [DefaultValue(1f)]
        public float MusicVolume { get; set; }
        [DefaultValue(1f)]
        public float SFXVolume { get; set; }

        /// <summary>
        /// The volume the music plays at: the square of the slider, so the slider feels even to
        /// the ear.
        /// </summary>
        public float ActualMusicVolume
        {
            get { return MusicVolume * MusicVolume; }
        }

        public AudioSettings()
        {
            MusicVolume = 1f;
            SFXVolume = 1f;
        }
    }
}
