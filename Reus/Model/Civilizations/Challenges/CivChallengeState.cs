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
        // The names the controllers and the interface use for the same states.
        Ongoing = ChallengeAccepted,
        WorkInProgress = ChallengeAccepted,
        Done = Completed,
        Success = Completed,
        Dead = Failed,
        Defeated = Failed,
        Expired = Failed,
    }
}
