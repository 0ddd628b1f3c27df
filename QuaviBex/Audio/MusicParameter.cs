/*
 * Wraps one FMOD parameter of the music system and forwards writes to it. The value is write-only,
 * and a failed setValue throws AudioException.
 */
namespace QuaviBex.Audio
{
    /// <summary>
    /// A parameter that steers the interactive music.
    /// </summary>
    public class MusicParameter
    {
        private readonly FMOD.EventParameter parameter;

        public MusicParameter(FMOD.EventParameter parameter)
        {
            this.parameter = parameter;
        }

        public float Value
        {
            set
            {
                AudioException.ThrowOnError(this.parameter.setValue(value));
            }
        }
    }
}
