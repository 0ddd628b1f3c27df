/*
 * Enumerates the four values that name a reason for losing.
 */
using Reus.Localization;

namespace Reus.Controller {
    public enum LoseReason
    {
        GiantDied,
        HumansDied,
        EnslaveGiant,
        TutorialFailed
    }
}
