/*
 * Tests whether one civilization variable lies inside an inclusive Min to Max range. The handle
 * caches its result: it evaluates once on creation and again whenever the civilization raises a
 * change for the property mapped from Target. Dispose removes that listener.
 */
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Civilizations.Challenges
{
    public class RangeRequirement : ICivChallengeRequirement
    {
        public CivilizationVariable Target;
        public float Min;
        public float Max;

        private class RangeRequirementHandle : ICivChallengeRequirementHandle
        {
            private readonly RangeRequirement requirement;
            private readonly Civilization civ;

            public RangeRequirementHandle(RangeRequirement requirement, CivChallenge challenge)
            {
                this.requirement = requirement;

                this.civ = challenge.Civilization;
                // Listening to the property tied to Target is what keeps the cached IsActive
                // current; without it the handle would keep its first result.
                this.civ.PropertyChanged[Civilization.GetProperty(this.requirement.Target)] += this.OnPropertyChanged;
                this.IsActive = requirement.CalculateActive(this.civ);
            }

            private void OnPropertyChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
            {
                this.IsActive = this.requirement.CalculateActive(this.civ);
            }

            public void Dispose()
            {
                // Undoes the subscription above; until then the civilization's event holds a
                // reference to this handle and keeps calling it.
                this.civ.PropertyChanged[Civilization.GetProperty(this.requirement.Target)] -=
                    this.OnPropertyChanged;
            }

            public ICivChallengeRequirement Requirement 
            {
                get { return this.requirement; }
            }

            public bool IsActive { get; private set; }
        }

        public ICivChallengeRequirementHandle CreateHandle(CivChallenge challenge)
        {
            return new RangeRequirementHandle(this, challenge);
        }

        public bool RequirementMet(Civilization civ)
        {
            return this.CalculateActive(civ);
        }

        private bool CalculateActive(Civilization civ)
        {
            var value =
                civ[Target];

            // Both ends are inclusive: with Min 10 and Max 20, a value of 20 passes and 20.5
            // fails.
            return value >= Min && value <= Max;
        }
    }
}
