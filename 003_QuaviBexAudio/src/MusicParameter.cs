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
            get
            {
                float value = 0f;
                AudioException.ThrowOnError(this.parameter.getValue(ref value));
                return value;
            }
            set
            {
                AudioException.ThrowOnError(this.parameter.setValue(value));
            }
        }
    }
}
