/*
 * Holds the names of challenges, nature assets and giant abilities that start out locked.
 * GlobalLockManager combines these with GloballyUnlockedData. Adding the same item twice leaves
 * one entry.
 */
using System.Collections.Generic;
using QuaviBex;

namespace Reus.Model
{
	public class GloballyLockedData
	{
		public HashSet<string> LockedCivChallenges { get; set; }
		public HashSet<string> LockedNatureAssets { get; set; }
		public Dictionary<string, List<int>> LockedGiantAbilities { get; set; }
		
		public GloballyLockedData ()
		{
			LockedCivChallenges = new HashSet<string>();
			LockedNatureAssets = new HashSet<string>();
			LockedGiantAbilities = new Dictionary<string, List<int>>();
		}
		
		public void LockNatureAsset(string assetName)
		{
			LockedNatureAssets.Add(assetName);
		}
		
		public void LockCivChallenge(string challengeName)
		{
			LockedCivChallenges.Add(challengeName);
		}
		
		/// <summary>
		/// Keeps each level only once per ability. Locking level 2 twice still gives [2].
		/// </summary>
		public void LockGiantAbility(string name, int level)
		{
			if(LockedGiantAbilities.ContainsKey(name))
			{
				if(!LockedGiantAbilities[name].Exists(i => i == level))
					LockedGiantAbilities[name].Add(level);
			}
			else
				LockedGiantAbilities[name] = new List<int> { level };
		}
	}
}
