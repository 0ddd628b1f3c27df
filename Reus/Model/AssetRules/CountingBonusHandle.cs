/*
 * Tracks how many objects pass a rule's matcher for one patch, and grants or withdraws per-object
 * boosts as that count enters or leaves the range from minCount to maxCount. A subclass supplies
 * GetMatchingObjects, calls CountMatchingObjects and then InitializeMatchingObjects once, and
 * afterwards passes every change through VerifyCollectionDelta so that nrMatches stays in step.
 * AddBoost and RemoveBoost keep a boost tally and report whether that boost falls within maxBonus,
 * which subclasses use to decide whether to apply it.
 */
using System.Linq;
using System.Collections.Generic;
using System;

namespace Reus.Model.AssetRules
{
	public abstract class CountingBonusHandle<T> {
		protected readonly Patch patch;
		protected readonly BonusSetInstance bonus;
		protected readonly Func<T, bool> matcher;
		protected readonly int maxBonus;
		protected readonly int minCount;
		protected readonly int maxCount;
		protected int nrMatches;
		protected int boostCount;
		private CountingBonusRuleProvider<T> rule;

		protected ProvidedBonusSet providedBonuses = new ProvidedBonusSet();

		protected CountingBonusHandle(CountingBonusRuleProvider<T> rule, Patch patch)
		{
			this.patch = patch;
			bonus = new BonusSetInstance(rule.Bonus);
			matcher = rule.Matches;
			maxBonus = rule.MaxBonus;
			minCount = rule.MinCount;
			maxCount = rule.MaxCount;
			this.rule = rule;
		}

		public IProvidedBonusSet ProvidedBonuses 
		{
			get {
				return providedBonuses;
			}
		}

		protected abstract IEnumerable<T> GetMatchingObjects ();

		protected virtual bool AddBoost (T countedThing)
		{
			boostCount += 1;
			// Returns true for the first maxBonus boosts only. With maxBonus 2, the third call
			// returns false even though boostCount reaches 3.
			return boostCount <= maxBonus;
		}

		protected virtual bool RemoveBoost (T countedThing)
		{
			boostCount -= 1;
			// Mirrors AddBoost: dropping from 3 to 2 with maxBonus 2 returns false, which matches
			// the third boost that was never applied.
			return boostCount < maxBonus;
		}

		protected void CountMatchingObjects ()
		{
			nrMatches = 0;
			foreach (var countedThing in GetMatchingObjects()) {
				nrMatches += 1;
			}
		}

		protected void InitializeMatchingObjects ()
		{
			// Count satisfied condition
			// This defines combine or uncombine behaviour in all cases
			var conditionSatisfied = nrMatches >= minCount && !(nrMatches > maxCount);

			foreach (var countedThing in GetMatchingObjects()) {
				if (conditionSatisfied) {
					AddBoost (countedThing);
				}
			}
		}

		protected void VerifyCollection (IEnumerable<T> oldCollection, IEnumerable<T> newCollection)
		{
			VerifyCollectionDelta (oldCollection.Except (newCollection), newCollection.Except (oldCollection));
		}

		protected void VerifyCollectionDelta (IEnumerable<T> deltaOld, IEnumerable<T> deltaNew)
		{
			// Count satisfied condition
			// This defines combine or uncombine behaviour in all cases
			var conditionWasSatisfied = nrMatches >= minCount && !(nrMatches > maxCount);
			// Removed items lose their boost here only if the range held before the change.
			// Example: minCount 2, maxCount 5, 2 matches, one removed. The range closes, the
			// removed item loses its boost here, and the remaining item loses its boost in the
			// first branch below.
			foreach (var countedThing in deltaOld) {
				if (matcher (countedThing)) {
					nrMatches -= 1;
					if (conditionWasSatisfied) {
						RemoveBoost (countedThing);
					}
					OnItemRemoved (countedThing);
				}
			}
			foreach (var countedThing in deltaNew) {
				if (matcher (countedThing)) {
					nrMatches += 1;
					OnItemAdded (countedThing);
				}
			}
			// Count condition
			var conditionIsSatisfied = nrMatches >= minCount && !(nrMatches > maxCount);
			// If we should add boosters for those matching, add them
			if (conditionWasSatisfied && !conditionIsSatisfied) {
				// Remove boosters for remaining matching objects
				foreach (var countedThing in GetMatchingObjects().Except(deltaOld).Except(deltaNew)) {
					RemoveBoost (countedThing);
				}
			}
			else if (conditionIsSatisfied && !conditionWasSatisfied) {
				// Add boosters for matching objects
				foreach (var countedThing in GetMatchingObjects().Except(deltaOld)) {
					AddBoost (countedThing);
				}
			}
			else if (conditionIsSatisfied) {
				// Add boosters for new civilizations
				foreach (var countedThing in GetMatchingObjects().Intersect(deltaNew)) {
					AddBoost (countedThing);
				}
			}
		}
		
		protected virtual void OnItemAdded (T newItem)
		{
		}
		
		protected virtual void OnItemRemoved (T oldItem)
		{
		}


	}
}
