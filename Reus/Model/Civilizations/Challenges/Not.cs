/*
 * Negates another requirement. The handle creates and owns an inner handle for the same challenge
 * and reports the opposite of its IsActive. Dispose disposes the inner handle and clears it, so
 * IsActive must not be read after Dispose.
 */
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Civilizations.Challenges
{
	public class Not : ICivChallengeRequirement
	{
		public ICivChallengeRequirement Term;

		/// <summary>
		/// Leaves Term null; it must be set before RequirementMet or CreateHandle is called.
		/// </summary>
		protected Not()
		{
		}

		public Not(ICivChallengeRequirement term)
		{
			Term = term;
		}

		public ICivChallengeRequirementHandle CreateHandle(CivChallenge challenge)
		{
			return new NotRequirementHandle(this, challenge);
		}

		public bool RequirementMet(Civilization civ)
		{
			return !Term.RequirementMet(civ);
		}

		private class NotRequirementHandle : ICivChallengeRequirementHandle
		{
			private ICivChallengeRequirementHandle handle;

			public NotRequirementHandle(Not requirement, CivChallenge challenge)
			{
				Requirement = requirement;
				handle = requirement.Term.CreateHandle(challenge);
			}

			public void Dispose()
			{
				handle.Dispose();
				handle = null;
			}

			public ICivChallengeRequirement Requirement { get; private set; }

			public bool IsActive
			{
				get { return !handle.IsActive;  }
			}
		}
	}
}
