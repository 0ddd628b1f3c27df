/*
 * Passes when the civilization's type equals CivType. The handle holds no subscriptions: IsActive
 * reads the civilization's current type on each access, so it follows changes without events and
 * Dispose has nothing to release.
 */
using Reus.Settings.Model;

namespace Reus.Model.Civilizations.Challenges
{
	public class CivTypeRequirement : ICivChallengeRequirement
	{
		public PatchType CivType;

		public ICivChallengeRequirementHandle CreateHandle(CivChallenge challenge)
		{
			return new CivTypeRequirementHandle(this, challenge);
		}

		public bool RequirementMet(Civilization civ)
		{
			return civ.CivilizationType == CivType;
		}

		private class CivTypeRequirementHandle : ICivChallengeRequirementHandle
		{
			private CivTypeRequirement requirement;
			private CivChallenge challenge;

			public CivTypeRequirementHandle(CivTypeRequirement requirement, CivChallenge challenge)
			{
				this.requirement = requirement;
				this.challenge = challenge;
			}

			public void Dispose()
			{

			}

			public ICivChallengeRequirement Requirement
			{
				get { return requirement; }
			}

			public bool IsActive
			{
				get { return challenge.Civilization.CivilizationType == requirement.CivType; }
			}
		}
	}
}
