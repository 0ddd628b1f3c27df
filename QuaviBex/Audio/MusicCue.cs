namespace QuaviBex.Audio
{
    /// <summary>
    /// A music cue. Begin holds it until End; Prompt fires it once, for cues that only move the
    /// music on.
    /// </summary>
    public class MusicCue
    {
        private readonly FMOD.MusicPrompt prompt;

        public MusicCue(FMOD.MusicPrompt prompt)
        {
            this.prompt = prompt;
        }

        public void Begin()
        {
            AudioException.ThrowOnError(this.prompt.begin());
        }

        public void End()
        {
            AudioException.ThrowOnError(this.prompt.end());
        }

        public void Prompt()
        {
            this.Begin();
            this.End();
        }
    }
}
