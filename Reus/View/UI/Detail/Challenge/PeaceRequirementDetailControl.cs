using Reus.Model.Civilizations.Challenges;
using Reus.Localization;

namespace Reus.View.UI.Detail.Challenge
{
    /// <summary>
    /// Requirement detail for staying at peace; the tooltip says whether the civilization is still
    /// at war.
    /// </summary>
    class PeaceRequirementDetailControl : CachedChallengeInfoProxy
    {
        public PeaceRequirementDetailControl(CivChallenge challenge, PeaceRequirement requirement, ICivChallengeRequirementHandle handle) : base(handle)
        {
        }

        /// <summary>
        /// Nothing to watch: the text is fixed and the handle reads the wars on every query.
        /// </summary>
        public override void Initialize()
        {
        }

        protected override string BuildTooltip()
        {
            return L.Get(Handle.IsActive ? LK.UI_PROJECT_REQ_PEACE : LK.UI_PROJECT_REQ_STILLATWAR);
        }

        protected override string BuildText()
        {
            return L.Get(LK.UI_PROJECT_REQ_PEACE);
        }

        public override void Dispose()
        {
        }
    }
}
