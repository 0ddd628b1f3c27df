namespace Reus.Model.Civilizations.Challenges
{
    /// <summary>
    /// Tracks an OtherCivRequirement for a project, checking the current selection of other
    /// settlements each time it is asked.
    /// </summary>
    public abstract class OtherCivRequirementHandle : ICivChallengeRequirementHandle
    {
        private readonly OtherCivRequirement requirement;

        protected OtherCivRequirementHandle(OtherCivRequirement requirement, CivChallenge challenge)
        {
            this.requirement = requirement;
            OwningCivilization = challenge.Civilization;
        }

        public ICivChallengeRequirement Requirement { get { return requirement; } }

        public Civilization OwningCivilization { get; private set; }

        public virtual Civilization[] OtherCivilizations { get { return requirement.CalculateOtherCivs(OwningCivilization); } }

        public virtual bool IsActive { get { return CheckSelection(); } }

        protected abstract bool CheckSelection();

        public virtual void Dispose()
        {
        }
    }
}
