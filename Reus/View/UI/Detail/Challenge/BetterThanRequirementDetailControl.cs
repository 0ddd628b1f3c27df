/*
 * Produces the objective line for a requirement that compares the challenge's civilization with
 * other civilizations. Two flags on the requirement pick one of four localized phrases, and the
 * compared variable is named inside that phrase. The tooltip is the same text. It subscribes to
 * nothing, so Initialize and Dispose are empty.
 */
using System.Collections.Generic;

using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Challenges;

using Reus.Localization;

namespace Reus.View.UI.Detail.Challenge {
	internal class BetterThanRequirementDetailControl : CachedChallengeInfoProxy {
		#region Fields

		private BetterThanRequirement requirement;
		private Civilization civilization;
		private Dictionary<string, string> tooltips;
		private Civilization[] otherCivs;

		#endregion

		#region Ctor

		public BetterThanRequirementDetailControl(ICivChallengeRequirementHandle handle, CivChallenge challenge) : base(handle) {
			// The cast throws if the handle's requirement is not a BetterThanRequirement, so this
			// control may only be built for such handles.
			requirement = (BetterThanRequirement)handle.Requirement;
			civilization = challenge.Civilization;
		}

		#endregion

		#region Methods

		public override void Initialize() {
		}

		protected override string BuildTooltip() {
			return BuildText();   
		}

		protected override string BuildText() {
			// OnlyNeighbours chooses between the neighbours-only wording and the all-civilizations
			// wording; BetterThan chooses "better" or "worse".
			if (requirement.OnlyNeighbours && requirement.BetterThan) {
				return L.Get(LK.CivChallengeUI_BetterThan_Tooltip, GetVariableText(requirement.CivilizationVariable));
			}
			else if (requirement.OnlyNeighbours && !requirement.BetterThan) {
				return L.Get(LK.CivChallengeUI_WorseThan_Tooltip, GetVariableText(requirement.CivilizationVariable));
			}
			else if (!requirement.OnlyNeighbours && requirement.BetterThan) {
				return L.Get(LK.CivChallengeUI_BetterThanAll, GetVariableText(requirement.CivilizationVariable));
			}
			else if (!requirement.OnlyNeighbours && !requirement.BetterThan) {
				return L.Get(LK.CivChallengeUI_WorseThanAll, GetVariableText(requirement.CivilizationVariable));
			}
			else { return "Something silly happened."; }
		}

		/// <summary>
		/// Only the three in-use variables have localized names. Any other value falls back to its
		/// enum name followed by a colon.
		/// </summary>
		private string GetVariableText(CivilizationVariable var) {
			switch (var) {
				case CivilizationVariable.FoodInUse: return L.Get(LK.CivilizationVariable_Happiness);
				case CivilizationVariable.TechnologyInUse: return L.Get(LK.CivilizationVariable_Knowledge);
				case CivilizationVariable.WealthInUse: return L.Get(LK.CivilizationVariable_Welfare);
				default: return var + ":";
			}
		}

		public override void Dispose() {
		}
		#endregion
	}
}
