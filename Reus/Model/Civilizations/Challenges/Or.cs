/*
 * Combines several challenge requirements so that meeting any one of them meets the whole.
 * RequirementMet checks the terms directly. CreateHandle builds one child handle per term for a
 * challenge, and that handle reports active as soon as any child does.
 */
using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Civilizations.Challenges
{
    public class Or : ICivChallengeRequirement
    {
        [ContentSerializer(CollectionItemName = "Term", FlattenContent = true)]
        public ICivChallengeRequirement[] Terms;

        protected Or()
        {
        }

        public Or(ICivChallengeRequirement[] terms)
        {
            this.Terms = terms;
        }

        public class OrRequirementHandle : ICivChallengeRequirementHandle
        {
            public ICivChallengeRequirementHandle[] handles;

            public void Dispose()
            {
                foreach (var handle in this.handles)
                {
                    handle.Dispose();
                }
                this.handles = null;
            }

            public OrRequirementHandle(Or requirement, CivChallenge challenge)
            {
                this.Requirement = requirement;
                // One child handle per term is built here at once, and Dispose disposes each of
                // them again.
                this.handles = requirement.Terms.Select(r => r.CreateHandle(challenge)).ToArray();
            }

            public ICivChallengeRequirement Requirement { get; private set; }

            public bool IsActive
            {
                get { return this.handles.Any(h => h.IsActive); }
            }
        }

        public ICivChallengeRequirementHandle CreateHandle(CivChallenge challenge)
        {
            return new OrRequirementHandle(this, challenge);
        }

        public bool RequirementMet(Civilization civ)
        {
            // With no terms this returns false, since Any on an empty array is false.
            return this.Terms.Any(t => t.RequirementMet(civ));
        }
    }
}
