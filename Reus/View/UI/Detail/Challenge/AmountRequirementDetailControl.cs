/*
 * Shows an amount requirement of a challenge as localized text holding its amount, and uses the
 * same text as the tooltip.
 */
using Reus.Model.Civilizations.Challenges;
using Reus.Localization;

namespace Reus.View.UI.Detail.Challenge
{
    class AmountRequirementDetailControl : CachedChallengeInfoProxy
    {
        private AmountRequirement requirement;

        public AmountRequirementDetailControl(ICivChallengeRequirementHandle handle, CivChallenge challenge) : base(handle)
        {
            // The handle's requirement must be an AmountRequirement; any other type makes this
            // cast throw.
            this.requirement = (AmountRequirement)handle.Requirement;
        }

        public override void Initialize()
        {

        }

        protected override string BuildTooltip()
        {
            return BuildText();
        }

        protected override string BuildText()
        {
            return L.Get(LK.UIReqirementAmount, requirement.Amount);
        }

        public override void Dispose()
        {

        }
    }
}
