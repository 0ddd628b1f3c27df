using Reus.Model.Civilizations.Challenges;
using Reus.Localization;

namespace Reus.View.UI.Detail.Challenge
{
    /// <summary>
    /// Requirement detail naming the civilization type a challenge needs; the tooltip adds the
    /// civilization's own type.
    /// </summary>
    class CivTypeRequirementDetailControl : CachedChallengeInfoProxy
    {
        private readonly CivChallenge challenge;
        private readonly CivTypeRequirement requirement;

        public CivTypeRequirementDetailControl(CivChallenge challenge, CivTypeRequirement requirement, ICivChallengeRequirementHandle handle) : base(handle)
        {
            this.challenge = challenge;
            this.requirement = requirement;
        }

        /// <summary>
        /// Nothing to watch: the required type never changes.
        /// </summary>
        public override void Initialize()
        {
        }

        protected override string BuildTooltip()
        {
            return L.Get(LK.UI_PROJECT_REQ_CIVTYPE_TALLY, requirement.CivType, challenge.Civilization.CivilizationType);
        }

        protected override string BuildText()
        {
            return L.Get(LK.UI_PROJECT_REQ_CIVTYPE, requirement.CivType);
        }

        public override void Dispose()
        {
        }
    }
}
