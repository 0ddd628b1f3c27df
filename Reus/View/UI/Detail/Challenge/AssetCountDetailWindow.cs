using System.Collections.Generic;
using System.Linq;
using Reus.Model;
using Reus.Model.Civilizations.Challenges;
using Reus.Localization;

namespace Reus.View.UI.Detail.Challenge
{
    /// <summary>
    /// Requirement detail for an asset count: the bounds, then what is counted, either the listed
    /// assets or the asset kinds, joined by "or".
    /// </summary>
    class AssetCountDetailWindow : CachedChallengeInfoProxy
    {
        private readonly AssetCountRequirement requirement;

        public AssetCountDetailWindow(CivChallenge challenge, AssetCountRequirement.AssetCountRequirementHandle handle) : base(handle)
        {
            this.requirement = (AssetCountRequirement)handle.Requirement;
        }

        /// <summary>
        /// Nothing to watch: the text shows only the requirement's fixed bounds.
        /// </summary>
        public override void Initialize()
        {
        }

        protected override string BuildTooltip()
        {
            return BuildText();
        }

        protected override string BuildText()
        {
            string counted = string.Join(" " + L.Get(LK.UI_PROJECT_REQ_COUNT_OR) + " ", GetCountedNames());

            // Max is Int32.MaxValue unless the content sets it, which reads as "at least Min".
            if (requirement.Max == int.MaxValue)
                return L.Get(LK.UI_PROJECT_REQ_COUNT_AT_LEAST, requirement.Min, counted);
            if (requirement.Min <= 0)
                return L.Get(LK.UI_PROJECT_REQ_COUNT_AT_MOST, requirement.Max, counted);
            return L.Get(LK.UI_PROJECT_REQ_COUNT_AT_LEAST_AT_MOST, requirement.Min, requirement.Max, counted);
        }

        private IEnumerable<string> GetCountedNames()
        {
            if (requirement.AssetNames.Length > 0)
                return requirement.AssetNames.Select(name => L.Get(name, name));
            if (requirement.AssetType == NatureAssetType.Living)
                return new[] { L.Get(LK.UI_PROJECT_REQ_COUNT_LIVING_SOURCES) };

            var kinds = new List<string>();
            if ((requirement.AssetType & NatureAssetType.Flora) != 0) kinds.Add(L.Get(LK.UI_PROJECT_REQ_COUNT_PLANTS));
            if ((requirement.AssetType & NatureAssetType.Animals) != 0) kinds.Add(L.Get(LK.UI_PROJECT_REQ_COUNT_ANIMALS));
            if ((requirement.AssetType & NatureAssetType.Mines) != 0) kinds.Add(L.Get(LK.UI_PROJECT_REQ_COUNT_MINERALS));
            return kinds;
        }

        public override void Dispose()
        {
        }
    }
}
