/*
 * Wraps an FMOD music system and hands out MusicCue and MusicParameter wrappers. Each is built on
 * the first request for a name and reused after that. Both lookups follow the same steps: check
 * the cache, otherwise ask FMOD, throw AudioException on failure, then store the result.
 */
using System.Collections.Generic;

namespace QuaviBex.Audio
{
    /// <summary>
    /// Cues and parameters of the interactive music by name. They are kept once fetched; Reset
    /// drops them, so the next lookup reads the music data loaded since.
    /// </summary>
    public class MusicSystem
    {
        private readonly FMOD.MusicSystem musicSystem;
        private readonly Dictionary<string, MusicCue> prompts = new Dictionary<string, MusicCue>();
        private readonly Dictionary<string, MusicParameter> parameters = new Dictionary<string, MusicParameter>();

        public MusicSystem(FMOD.MusicSystem musicSystem)
        {
            this.musicSystem = musicSystem;
        }

        public MusicCue GetPrompt(string cue)
        {
            MusicCue prompt;
            if (!this.prompts.TryGetValue(cue, out prompt))
            {
                FMOD.MusicPrompt fmodPrompt = null;
                // If FMOD fails, the exception is thrown before Add runs. Nothing is cached for
                // that name, so the next call asks FMOD again.
                AudioException.ThrowOnError(this.musicSystem.getPrompt(cue, ref fmodPrompt));
                // The dictionaries use the default string comparer, so cue and parameter names are
                // case-sensitive.
                this.prompts.Add(cue, prompt = new MusicCue(fmodPrompt));
            }

            return prompt;
        }

        public MusicParameter GetParameter(string name)
        {
            MusicParameter parameter;
            if (!this.parameters.TryGetValue(name, out parameter))
            {
                FMOD.EventParameter fmodParameter = null;
                AudioException.ThrowOnError(this.musicSystem.getParameter(name, ref fmodParameter));
                this.parameters.Add(name, parameter = new MusicParameter(fmodParameter));
            }

            return parameter;
        }

        public void Reset()
        {
            this.prompts.Clear();
            this.parameters.Clear();
        }
    }
}
