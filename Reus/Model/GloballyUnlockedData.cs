/*
 * Holds the challenges, nature assets and giant ability levels the player has unlocked. Each
 * ability maps to its highest unlocked level. GlobalLockManager calls Serialize after each change
 * that takes effect.
 */
using System.Collections.Generic;
using Reus.IO;

namespace Reus.Model
{
	public class GloballyUnlockedData : TokenDictionary
	{
		public HashSet<string> UnlockedCivChallenges { get; set; }
		public HashSet<string> UnlockedNatureAssets { get; set; }
		public Dictionary<string, int> UnlockedGiantAbilities { get; set; }
		
		public GloballyUnlockedData ()
		{
			UnlockedCivChallenges = new HashSet<string>();
			UnlockedNatureAssets = new HashSet<string>();
			UnlockedGiantAbilities = new Dictionary<string, int>();
		}
		
		public void Serialize()
		{
		}
	}
}
