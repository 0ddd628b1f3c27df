/*
 * Produces the objective line for a climate requirement. It counts the patches in the
 * civilization's reach whose Type equals the required climate and shows that count against the
 * minimum, in both the text and the tooltip. Initialize subscribes to the civilization's climate
 * and reach changes, and each change calls Invalidate. Dispose removes the same two handlers, so
 * the two calls must come in pairs.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;

using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Challenges;
using Reus.Localization;

namespace Reus.View.UI.Detail.Challenge {
	internal class ClimateRequirementDetailControl : CachedChallengeInfoProxy {
		#region Fields

		private readonly CivChallenge challenge;
		private readonly Civilization civ;
		private readonly ClimateRequirement requirement;
		private readonly ICivChallengeRequirementHandle handle;

		private Dictionary<string, string> tooltips;

		#endregion

		#region Ctor

		public ClimateRequirementDetailControl(CivChallenge challenge, ClimateRequirement requirement, ICivChallengeRequirementHandle handle) : 
				base(handle) {
			this.challenge = challenge;
			this.civ = challenge.Civilization;
			this.requirement = requirement;
			this.handle = handle;
		}

		#endregion

		#region Methods

		protected override string BuildTooltip() {
			// The count is computed anew on each call. With 3 matching patches and a minimum of 5,
			// the arguments are the climate, 3 and 5.
			return L.Get(LK.CivChallengeUI_ClimateRequireTooltip, requirement.Climate, civ.Reach.Count(p => p.Type == requirement.Climate), requirement.MinimumPatchAmount);
		}

		public override void Initialize() {
			civ.ClimateChanged += OnValueChanged;
			civ.PropertyChanged[CivilizationProperties.Reach] += OnValueChanged;
		}

		/// <summary>
		/// One handler serves both events and only marks the cached text stale; the next read
		/// rebuilds it.
		/// </summary>
		private void OnValueChanged(object sender, EventArgs eventArgs) {
			Invalidate();
		}

		protected override string BuildText() {
			var sb = new StringBuilder();
			// Uses the same count and minimum as the tooltip, but a different localized key.
			sb.AppendFormat(L.Get(LK.CivChallengeUI_ClimateRequire, requirement.Climate, civ.Reach.Count(p => p.Type == requirement.Climate), 
				requirement.MinimumPatchAmount));
			return sb.ToString();
		}

		public override void Dispose() {
			civ.ClimateChanged -= OnValueChanged;
			civ.PropertyChanged[CivilizationProperties.Reach] -= OnValueChanged;
		}

		#endregion
	}
}
