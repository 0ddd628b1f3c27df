/*
 * Carries the requested pause state: true to pause, false to resume.
 */
namespace Reus.Actions
{
    public class PauseAction : IUserAction
    {
        public bool IsPaused { get; private set; }

        public PauseAction(bool isPaused)
        {
            IsPaused = isPaused;
        }
    }
}
