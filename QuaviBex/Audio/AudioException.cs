using System;
using FMOD;

namespace QuaviBex.Audio
{
    /// <summary>
    /// Thrown for any FMOD result other than OK.
    /// </summary>
    public class AudioException : Exception
    {
        public AudioException(RESULT result)
            : base("FMOD error " + result)
        {
        }

        internal static void ThrowOnError(RESULT result)
        {
            if (result != RESULT.OK)
            {
                throw new AudioException(result);
            }
        }
    }
}
