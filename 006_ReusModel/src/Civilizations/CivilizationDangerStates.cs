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
        Panic
    }
}
