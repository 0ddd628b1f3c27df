/*
 * Applies a village-counting rule to one patch. Civilizations on the patch's planet that pass the
 * rule's matcher are counted, and each granted boost adds the rule's bonus to the patch's
 * challenge if it has one, otherwise to its special asset. Civilization added and removed events
 * on the planet become one-item deltas for the base class.
 */
using System.Linq;
using Reus.Model.Civilizations;

namespace Reus.Model.AssetRules
{
	public class VillageBonusHandle : CountingBonusHandle<Civilization>, IAssetRuleHandle 
	{
		private readonly Planet planet;

		public VillageBonusHandle (VillageBonusProvider rule, Patch patch) : base(rule, patch)
		{
			Rule = rule;
			planet = patch.Planet;
			planet.Civilizations.CivilizationAdded += OnCivilizationAdded;
			planet.Civilizations.CivilizationRemoved += OnCivilizationRemoved;
			CountMatchingObjects ();
			InitializeMatchingObjects ();
		}

		private void OnCivilizationAdded (object sender, CivilizationEventArgs e)
		{
			VerifyCollectionDelta(Enumerable.Empty<Civilization> (), new[] { e.Civilization });
		}

		private void OnCivilizationRemoved (object sender, CivilizationEventArgs e)
		{
			VerifyCollectionDelta(new[] { e.Civilization }, Enumerable.Empty<Civilization> ());
			
		}

		public IAssetRuleProvider Rule { get; set; }

		protected override System.Collections.Generic.IEnumerable<Civilization> GetMatchingObjects ()
		{
			// The query is lazy, so it reflects the planet's civilizations at the moment it is
			// enumerated.
			return planet.Civilizations.Where(civ => matcher(civ));
		}

		protected override bool AddBoost (Civilization civ)
		{
			if (base.AddBoost (civ)) {
				// The bonus is applied only when the base reports the boost is within maxBonus.
				AddBoost ();
				return true;
			}
			return false;
		}

		protected override bool RemoveBoost (Civilization civ)
		{
			if (base.RemoveBoost (civ)) {
				RemoveBoost ();
				return true;
			}
			return false;
		}

		protected void AddBoost ()
		{
			if (patch.HasChallenge) {
				bonus.AddTo (patch.Challenge);
				providedBonuses.AddBonusSet (bonus, patch.Challenge);
			}
			else {
				bonus.AddTo (patch.SpecialAsset);
				providedBonuses.AddBonusSet (bonus, patch.SpecialAsset);
			}
		}

		protected void RemoveBoost ()
		{
			if (patch.HasChallenge) {
				bonus.RemoveFrom (patch.Challenge);
				providedBonuses.RemoveBonusSet (bonus, patch.Challenge);
			}
			else {
				bonus.RemoveFrom (patch.SpecialAsset);
				providedBonuses.RemoveBonusSet (bonus, patch.SpecialAsset);
			}
		}

		public void Destroy ()
		{
			// Treats every civilization as removed before unsubscribing, so that boosts granted
			// for matching civilizations are withdrawn.
			VerifyCollectionDelta (planet.Civilizations, Enumerable.Empty<Civilization> ());
			planet.Civilizations.CivilizationAdded -= OnCivilizationAdded;
			planet.Civilizations.CivilizationRemoved -= OnCivilizationRemoved;
		}
	}
}
