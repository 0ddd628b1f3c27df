/*
 * Counts as met while the civilization is at war with nobody. Both the handle and RequirementMet
 * read the civilization's war list on each call. The handle therefore keeps no state to refresh,
 * and its Dispose has nothing to release.
 */
using System.Linq;

namespace Reus.Model.Civilizations.Challenges
{
    public class PeaceRequirement : ICivChallengeRequirement
    {
        private class PeaceRequirementHandle : ICivChallengeRequirementHandle
        {
            private readonly Civilization civ;

            public PeaceRequirementHandle(PeaceRequirement requirement, CivChallenge challenge)
            {
                this.civ = challenge.Civilization;

                this.Requirement = requirement;
            }

            public void Dispose()
            {

            }

            public ICivChallengeRequirement Requirement { get; private set; }

            public bool IsActive
            {
                // Recomputed on every read, so a war that starts or ends shows up at once.
                get { return !this.civ.Wars.Any(); }
            }
        }

        public ICivChallengeRequirementHandle CreateHandle(CivChallenge challenge)
        {
            return new PeaceRequirementHandle(this, challenge);
        }

        public bool RequirementMet(Civilization civ)
        {
            return !civ.Wars.Any();
        }
    }
}
