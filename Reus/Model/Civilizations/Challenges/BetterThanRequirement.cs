/*
 * Compares one civilization's chosen variable with that of a set of other civilizations. It passes
 * when the value is at least every other value (BetterThan true) or at most every other value
 * (BetterThan false). The others come from CalculateOtherCivs in the base class. The handle builds
 * on CachedCivRequirementHandle: it subscribes to the property matching the variable on the owner
 * and on each other civilization, and calls Recalculate on any change. When the base reports a new
 * set of others, the listeners are moved to match it.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Reus.IO;

namespace Reus.Model.Civilizations.Challenges
{
	public class BetterThanRequirement : OtherCivRequirement
	{
		public bool BetterThan;

		public CivilizationVariable CivilizationVariable;

		public bool CheckSelection(Civilization civ, IEnumerable<Civilization> civilizations)
		{
			// Ties pass in both directions: with values 5 and 5, BetterThan true and false both
			// hold. An empty set passes, because All returns true on no elements.
			return civilizations.All(otherCiv => BetterThan
				? civ[CivilizationVariable] >= otherCiv[CivilizationVariable]
				: civ[CivilizationVariable] <= otherCiv[CivilizationVariable]);
		}

		public override ICivChallengeRequirementHandle CreateHandle(CivChallenge challenge)
		{
			return new BetterThanRequirementHandle(this, challenge);
		}

		public override bool RequirementMet(Civilization civ)
		{
			return CheckSelection(civ, CalculateOtherCivs(civ));
		}

		/// <summary>
		/// Array overload with the same test, called by the handle against its cached
		/// civilizations.
		/// </summary>
		protected bool CheckSelection(Civilization civ, Civilization[] others)
		{
			return others.All(otherCiv => BetterThan
				? civ[CivilizationVariable] >= otherCiv[CivilizationVariable]
				: civ[CivilizationVariable] <= otherCiv[CivilizationVariable]);
		}

		private class BetterThanRequirementHandle : CachedCivRequirementHandle
		{
			private readonly BetterThanRequirement requirement;
			private CivilizationProperties civProperty;

			public BetterThanRequirementHandle(BetterThanRequirement requirement, CivChallenge challenge)
				: base(requirement, challenge)
			{
				this.requirement = requirement;
				// Maps the variable to the civilization property raised when it changes, so only
				// relevant changes trigger a recalculation.
				civProperty = Civilization.GetProperty(requirement.CivilizationVariable);
				// Computes the initial state before any change events can arrive.
				Recalculate();
				ListenToCivilization(OwningCivilization);
				// The owner is skipped here because it was already subscribed on the line above,
				// even if the cached list contains it.
				foreach (var civ in OtherCivilizations.Where(civ => civ != OwningCivilization))
					ListenToCivilization(civ);
			}

			private void ListenToCivilization(Civilization civ)
			{
				civ.PropertyChanged[civProperty] += OnCivPropertyChanged;
			}

			private void UnlistenToCivilization(Civilization civ)
			{
				civ.PropertyChanged[civProperty] -= OnCivPropertyChanged;
			}

			private void OnCivPropertyChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
			{
				Recalculate();
			}

			public override void Dispose()
			{
				UnlistenToCivilization(OwningCivilization);
				foreach (var civ in OtherCivilizations.Where(civ => civ != OwningCivilization))
					UnlistenToCivilization(civ);
				base.Dispose();
			}

			protected override void OnCivilizationsChanged(Civilization[] oldCivs)
			{
				// Old minus new loses its listener, and new minus old gains one. Civilizations in
				// both sets keep their single subscription.
				foreach (var civ in oldCivs.Except(OtherCivilizations).Where(civ => civ != OwningCivilization))
					UnlistenToCivilization(civ);
				foreach (var civ in OtherCivilizations.Except(oldCivs).Where(civ => civ != OwningCivilization))
					ListenToCivilization(civ);
				Recalculate();
			}

			protected override bool CheckSelection()
			{
				return requirement.CheckSelection(OwningCivilization, OtherCivilizations);
			}
		}
	}
}
