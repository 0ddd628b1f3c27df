/*
 * Compares one civilization variable, read through the civilization's indexer, with a fixed
 * amount. Handles made for a challenge check that challenge's civilization on every query.
 */
namespace Reus.Model.Civilizations.Challenges
{
    /// <summary>
    /// Holds while the chosen civilization variable is at least Amount.
    /// </summary>
    public class AmountRequirement : ICivChallengeRequirement
    {
        public CivilizationVariable Target;
        public float Amount;

        /// <summary>
        /// Keeps no state besides the requirement and the civilization, so its answer is never
        /// stale.
        /// </summary>
        private class AmountRequirementHandle : ICivChallengeRequirementHandle
        {
            private readonly AmountRequirement requirement;
            private readonly Civilization civ;

            public AmountRequirementHandle(AmountRequirement requirement, CivChallenge challenge)
            {
                this.requirement = requirement;
                // The civilization is taken once, when the handle is made.
                this.civ = challenge.Civilization;
            }

            public void Dispose()
            {
                // Nothing to release: IsActive reads the civilization on every query.
            }

            public ICivChallengeRequirement Requirement
            {
                get { return this.requirement; }
            }

            public bool IsActive
            {
                get { return this.requirement.RequirementMet(this.civ); }
            }
        }

        public ICivChallengeRequirementHandle CreateHandle(CivChallenge challenge)
        {
            return new AmountRequirementHandle(this, challenge);
        }

        public bool RequirementMet(Civilization civ)
        {
            // Inclusive: with Amount 50, a value of exactly 50 meets it and 49.9 does not.
            return civ[Target] >= Amount;
        }
    }
}
