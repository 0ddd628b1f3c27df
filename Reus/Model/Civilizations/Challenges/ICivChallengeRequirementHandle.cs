/*
 * A disposable per-challenge requirement handle that reports whether it is active.
 */
using System;

namespace Reus.Model.Civilizations.Challenges
{
	public interface ICivChallengeRequirementHandle : IDisposable
	{
		ICivChallengeRequirement Requirement { get; }

		bool IsActive { get; }
	}
}
