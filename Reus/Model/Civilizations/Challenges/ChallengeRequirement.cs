/*
 * Passes when the civilization holds at least one challenge whose description name appears in
 * Challenges. The handle recomputes IsActive each time the civilization's challenge collection
 * raises CollectionChanged, and Dispose removes that handler.
 */
using System.Collections.Specialized;
using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Civilizations.Challenges
{
	public class ChallengeRequirement : ICivChallengeRequirement
	{
		/// <summary>
		/// Flattened list in the content, each entry written as a "Challenge" item.
		/// </summary>
		[ContentSerializer(CollectionItemName = "Challenge", FlattenContent = true)]
		public string[] Challenges;

		public ICivChallengeRequirementHandle CreateHandle(CivChallenge challenge)
		{
			return new ChallengeRequirementHandle(this, challenge);
		}

		public bool RequirementMet(Civilization civ)
		{
			// For example, Challenges {"X","Y"} with the civilization holding a challenge named
			// "Y" gives true. An empty Challenges array always gives false.
			return Challenges.Any(c => civ.Challenges.Count(cc => cc.Description.Name == c) > 0);
		}

		private class ChallengeRequirementHandle : ICivChallengeRequirementHandle
		{
			private readonly ChallengeRequirement requirement;
			private readonly Civilization civ;

			public ChallengeRequirementHandle(ChallengeRequirement requirement, CivChallenge challenge)
			{
				this.requirement = requirement;
				civ = challenge.Civilization;
				civ.Challenges.CollectionChanged += OnChallengesChanged;
				IsActive = CalculateActive();
			}

			private void OnChallengesChanged(object sender, NotifyCollectionChangedEventArgs e)
			{
				IsActive = CalculateActive();
			}

			private bool CalculateActive()
			{
				return requirement.Challenges.Any(c => civ.Challenges.Count(cc => cc.Description.Name == c) > 0);
			}

			public void Dispose()
			{
				civ.Challenges.CollectionChanged -= OnChallengesChanged;

			}

			public ICivChallengeRequirement Requirement
			{
				get { return requirement; }
			}

			public bool IsActive { get; private set; }
		}
	}
}
