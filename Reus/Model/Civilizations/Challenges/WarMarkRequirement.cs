/*
 * Is met once the civilization holds at least WarMarksRequired war marks. The handle keeps only
 * the requirement and the civilization and counts the marks on each IsActive read, so nothing
 * needs disposing.
 */
namespace Reus.Model.Civilizations.Challenges
{
    public class WarMarkRequirement : ICivChallengeRequirement
    {
        public int WarMarksRequired;

        private class WarMarkRequirementHandle : ICivChallengeRequirementHandle
        {
            private WarMarkRequirement requirement;
            private Civilization civilization;

            public WarMarkRequirementHandle(WarMarkRequirement requirement, CivChallenge challenge)
            {
                this.Requirement = this.requirement = requirement;
                this.civilization = challenge.Civilization;
            }

            public void Dispose()
            {
                
            }

            public ICivChallengeRequirement Requirement { get; private set; }

            public bool IsActive
            {
                // Inclusive: with WarMarksRequired 3 the third mark makes it active, and a value
                // of 0 or less is met from the start.
                get { return civilization.WarMarks.Count >= this.requirement.WarMarksRequired; }
            }
        }

        public ICivChallengeRequirementHandle CreateHandle(CivChallenge challenge)
        {
            return new WarMarkRequirementHandle(this, challenge);
        }

        public bool RequirementMet(Civilization civ)
        {
            return civ.WarMarks.Count >= WarMarksRequired;
        }
    }
}
