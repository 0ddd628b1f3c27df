/*
 * Requires a target civilization, chosen from the owner's two neighbours, to be gone. The handle
 * picks the target once, on creation, according to the Target mode. IsActive then holds when the
 * target is null, ruined, or no longer on the planet. The target is written and read through
 * Serialize and Deserialize, so a loaded game keeps the same target. RequirementMet always returns
 * false, so only a handle can report this requirement as met.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Reus.IO;
using Reus.Settings.Model;

namespace Reus.Model.Civilizations.Challenges
{

	public class DestroyRequirement : ICivChallengeRequirement
	{
		public DestroyRequirementTarget Target;

		public ICivChallengeRequirementHandle CreateHandle(CivChallenge challenge)
		{
			return new DestroyRequirementHandle(this, challenge);
		}

		public bool RequirementMet(Civilization civ)
		{
			return false;
		}

		public class DestroyRequirementHandle : ICivChallengeRequirementHandle, ISerializable
		{
			private readonly DestroyRequirement requirement;
			public Civilization TargetCivilization;
			private readonly Planet planet;

			public ICivChallengeRequirement Requirement
			{
				get { return requirement; }
			}

			public bool IsActive
			{
				get { return (TargetCivilization == null || TargetCivilization.Ruined || 
					!planet.Civilizations.Contains(TargetCivilization)); }
			}

			public DestroyRequirementHandle(DestroyRequirement destroyRequirement, CivChallenge challenge)
			{ 
				planet = challenge.Patch.Planet;
				requirement = destroyRequirement;

				var neighbours = new [] {challenge.Civilization.GetNeighbour(true), challenge.Civilization.GetNeighbour(false)};
				// If either neighbour is missing, no target is chosen, and IsActive is true
				// straight away.
				if (neighbours.Any(n => n == null))
				{
					TargetCivilization = null;
					return;
				}

				IEnumerable<Civilization> civsOrdered;
				switch (destroyRequirement.Target)
				{
					case DestroyRequirementTarget.Closest:
						// Sorts by the owner's distance to each neighbour's center patch; First
						// then takes the nearest.
						civsOrdered = neighbours.OrderBy(c => challenge.Civilization.GetDistance(c.Center.Index));
						break;
					case DestroyRequirementTarget.Strongest:
						// OrderBy and OrderByDescending are stable, so on equal strength the
						// neighbour from GetNeighbour(true) is chosen.
						civsOrdered = neighbours.OrderByDescending(c => c.StatStrength);
						break;
					case DestroyRequirementTarget.Weakest:
						civsOrdered = neighbours.OrderBy(c => c.StatStrength);
						break;
					default:
						// Any Target value other than the three handled ones throws here.
						throw new ArgumentOutOfRangeException();
				}
				TargetCivilization = civsOrdered.First();
			}

			public Token Serialize()
			{
				if (TargetCivilization != null)
					return new TokenValue(TargetCivilization);
				// With no target, Token.Null is written, and Deserialize restores that state.
				return Token.Null;
			}

			public void Deserialize(Token token)
			{
				TargetCivilization = token.GetValue<Civilization>();
			}

			public void Dispose()
			{
				// No event handlers happening during requirement check
			}
		}
	}
}
