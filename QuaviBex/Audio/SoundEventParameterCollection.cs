/*
 * Looks up an event's parameters by name on every access instead of caching them. The indexer
 * writes a value and throws AudioException if the name is unknown or the write fails. Contains
 * checks a name without throwing.
 */
using FMOD;

namespace QuaviBex.Audio
{
    /// <summary>
    /// An event's parameters by name.
    /// </summary>
    public class SoundEventParameterCollection
    {
        private readonly Event fmodEvent;

        public SoundEventParameterCollection(Event fmodEvent)
        {
            this.fmodEvent = fmodEvent;
        }

        public float this[string name]
        {
            set
            {
                AudioException.ThrowOnError(this.Get(name).setValue(value));
            }
        }

        public bool Contains(string name)
        {
            EventParameter parameter = null;
            // Any result other than OK counts as absent, not only a missing name.
            return this.fmodEvent.getParameter(name, ref parameter) == RESULT.OK;
        }

        private EventParameter Get(string name)
        {
            EventParameter parameter = null;
            AudioException.ThrowOnError(this.fmodEvent.getParameter(name, ref parameter));
            return parameter;
        }
    }
}
