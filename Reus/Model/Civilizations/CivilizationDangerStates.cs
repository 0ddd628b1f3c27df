namespace Reus.Model.Civilizations
{
    /// <summary>
    /// What is the primary task of the local civvers.
    /// </summary>
    public enum CivilizationDangerStates
    {
        /// <summary>
        /// The states escalate from Accepting to Panic.
        /// </summary>
        Accepting,
        Patrolling,
        Struggling,
        Panic,
        /// <summary>
        /// The names the controllers use for the same states.
        /// </summary>
        None = Accepting,
        Normal = Accepting,
        NotEnough = Accepting,
        Guarded = Patrolling,
        Urgency = Struggling,
        Hostile = Struggling
    }
}
