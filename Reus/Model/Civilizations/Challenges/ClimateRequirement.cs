/*
 * Passes when at least MinimumPatchAmount patches in the civilization's reach have the type
 * Climate. The handle caches IsActive and recomputes it through RequirementMet whenever the reach
 * changes or any reached patch changes type. It keeps a snapshot of the reach so it can move the
 * per-patch type handlers when patches enter or leave.
 */
using System.Linq;
using Reus.Settings.Model;

namespace Reus.Model.Civilizations.Challenges
{
	public class ClimateRequirement : ICivChallengeRequirement
	{
		public PatchType Climate;

		public int MinimumPatchAmount;

		public ICivChallengeRequirementHandle CreateHandle(CivChallenge challenge)
		{
			return new ClimateRequirementHandle(this, challenge);
		}

		public bool RequirementMet(Civilization civ)
		{
			// For example, a MinimumPatchAmount of 3 with two matching patches gives false. A
			// minimum of 0 always passes.
			return civ.Reach.Count(p => p.Type == Climate) >= MinimumPatchAmount;
		}

		private class ClimateRequirementHandle : ICivChallengeRequirementHandle
		{
			private ClimateRequirement requirement;
			private Civilization civ;
			/// <summary>
			/// Patches that currently carry the type handler; Dispose detaches from exactly these.
			/// </summary>
			private Patch[] reach;

			public ClimateRequirementHandle(ClimateRequirement requirement, CivChallenge challenge)
			{
				this.requirement = requirement;
				civ = challenge.Civilization;
				civ.PropertyChanged[CivilizationProperties.Reach] += OnReachChanged;
				reach = civ.GetReach();
				foreach (var patch in reach)
					patch.PropertyChanged[PatchProperties.Type] += OnPatchTypeChanged;
				IsActive = CalculateActivation();
			}

			private void OnPatchTypeChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
			{
				IsActive = CalculateActivation();
			}

			private void OnReachChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
			{
				var newReach = civ.GetReach();
				var removed = reach.Except(newReach);
				foreach (var patch in removed)
				    patch.PropertyChanged[PatchProperties.Type] -= OnPatchTypeChanged;

				var added = newReach.Except(reach);
				foreach (var patch in added)
				    patch.PropertyChanged[PatchProperties.Type] += OnPatchTypeChanged;
				// Replaced only after both diffs, since each diff compares against the old
				// snapshot.
				reach = newReach;
				IsActive = CalculateActivation();
			}

			public void Dispose()
			{
				foreach (var patch in reach)
					patch.PropertyChanged[PatchProperties.Type] -= OnPatchTypeChanged;

				civ.PropertyChanged[CivilizationProperties.Reach] -= OnReachChanged;
			}

			public ICivChallengeRequirement Requirement
			{
				get { return requirement; }
			}

			public bool IsActive { get; private set; }

			private bool CalculateActivation()
			{
				return requirement.RequirementMet(civ);
			}
		}
	}
}
