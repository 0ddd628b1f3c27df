/*
 * Property keys for a civilization challenge: state and progress.
 */
namespace Reus.Model.Civilizations.Challenges
{
    public enum CivChallengeProperties
    {
        State,
        Progress
    }
}
