/*
 * Passes when the civilization's Episode equals Episode. The handle evaluates this once, in its
 * constructor, and caches the result. It holds no subscriptions, so a later change to the
 * civilization's Episode does not update IsActive.
 */
namespace Reus.Model.Civilizations.Challenges
{

	public class EpisodeRequirement : ICivChallengeRequirement
	{
		public int Episode;

		public ICivChallengeRequirementHandle CreateHandle(CivChallenge challenge)
		{
			return new EpisodeRequirementHandle(this, challenge);
		}

		public bool RequirementMet(Civilization civ)
		{
			return civ.Episode == Episode;
		}

		private class EpisodeRequirementHandle : ICivChallengeRequirementHandle
		{
			public EpisodeRequirementHandle(EpisodeRequirement requirement, CivChallenge challenge)
			{
				IsActive = requirement.RequirementMet(challenge.Civilization);
				Requirement = requirement;
			}

			public void Dispose()
			{

			}

			public ICivChallengeRequirement Requirement { get; private set; }
			public bool IsActive { get; private set; }
		}
	}
}
