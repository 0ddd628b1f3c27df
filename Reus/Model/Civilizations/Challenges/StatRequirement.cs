/*
 * Compares one stat of other civilizations against a fixed value. Either every other civilization
 * must pass, or at least Amount of them must. The handle passes its owning and other civilizations
 * from the base class to CheckSelection.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Civilizations.Challenges
{
    public class StatRequirement : OtherCivRequirement
    {
        public CivilizationVariable CivilizationVariable;
        public bool BetterThan;
        public int Amount;
        public float StatValue;
        public bool RequiredForAll;

        private class StatRequirementHandle : OtherCivRequirementHandle
        {
            private readonly StatRequirement requirement;

            public StatRequirementHandle(StatRequirement requirement, CivChallenge challenge) : base (requirement, challenge)
            {
                this.requirement = requirement;
            }

            protected override bool CheckSelection()
            {
                return this.requirement.CheckSelection(this.OwningCivilization, this.OtherCivilizations);
            }
        }

        public override ICivChallengeRequirementHandle CreateHandle(CivChallenge challenge)
        {
            return new StatRequirementHandle(this, challenge);
        }

        public bool CheckSelection(Civilization civ, Civilization[] others)
        {
            // With RequiredForAll set, this is true when there are no other civilizations at all.
            if (this.RequiredForAll)
                return others.All(CheckCivilization);

            // Example: BetterThan set, StatValue 4, Amount 2, and others at 5, 8 and 3 give two
            // passes, so true; an Amount of 0 always passes.
            return others.Where(CheckCivilization).Count() >= Amount;
        }

        private bool CheckCivilization(Civilization other)
        {
            // Both comparisons include the bound, so a value equal to StatValue passes either way.
            if (BetterThan)
                return other[CivilizationVariable] >= StatValue;

            return other[CivilizationVariable] <= StatValue;
        }
    }
}
