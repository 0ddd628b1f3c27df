namespace Reus.Model.Civilizations.Challenges
{
    public enum CivChallengeState
    {
        /// <summary>
        /// Failed and Completed are end states.
        /// </summary>
        Building,
        ChallengeAccepted,
        Failed,
        Completed,
    }
}
