/*
 * Singleton that decides whether civilization challenges, nature assets and giant ability levels
 * are locked. An item is locked only if LockedData lists it and UnlockedData does not. Unlock
 * calls add to UnlockedData and call its Serialize, but only when something actually changes.
 * SetLockedAndUnlocked replaces both data sets at once. Any later checks then read the new
 * objects.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using QuaviBex;

namespace Reus.Model
{
	public class GlobalLockManager : Singleton<GlobalLockManager>
	{
		public GloballyLockedData LockedData { get; set; }
		public GloballyUnlockedData UnlockedData { get; set; }
		
		public GlobalLockManager ()
		{
			LockedData = new GloballyLockedData();
			UnlockedData = new GloballyUnlockedData();
		}
		
		public void SetLockedAndUnlocked(GloballyLockedData locked, GloballyUnlockedData unlocked)
		{
			LockedData = locked;
			UnlockedData = unlocked;
		}
		
		#region IsLocked Methods
		public bool IsCivChallengeLocked(string civChallenge)
		{
			return IsLocked(LockedData.LockedCivChallenges, UnlockedData.UnlockedCivChallenges, civChallenge);
		}
		
		public bool IsNatureAssetLocked(string asset)
		{
			return IsLocked(LockedData.LockedNatureAssets, UnlockedData.UnlockedNatureAssets, asset);
		}
		
		public bool IsGiantAbilityLocked(string ability, int level)
		{
			// Only the presence of the key in LockedGiantAbilities matters here, not its list of
			// levels. With level 2 unlocked, asking for level 3 returns true and asking for level
			// 2 returns false.
			if(LockedData.LockedGiantAbilities.ContainsKey(ability))
				return !UnlockedData.UnlockedGiantAbilities.ContainsKey(ability) || UnlockedData.UnlockedGiantAbilities[ability] < level;
			else
				return false;
		}
		
		/// <summary>
		/// Capped at MaxGiantAbilityLevel. A locked ability with nothing unlocked returns 0.
		/// </summary>
		public int GetMaxGiantAbilityLevel(string ability)
		{
			// If MaxGiantAbilityLevel is 3 and level 5 is unlocked, this returns 3. An ability
			// that was never locked also returns 3.
			if(LockedData.LockedGiantAbilities.ContainsKey(ability))
			{
				int unlockedUpto = 0;
				if(UnlockedData.UnlockedGiantAbilities.TryGetValue(ability, out unlockedUpto))
				{
					return Math.Min(unlockedUpto, MaxGiantAbilityLevel);
				}
				return 0;
			}
			
			return MaxGiantAbilityLevel;
		}
		
		/// <summary>
		/// Until this is assigned it stays 0, so GetMaxGiantAbilityLevel returns 0 for every
		/// ability.
		/// </summary>
		public int MaxGiantAbilityLevel { get; set; }
		#endregion
		
		#region Unlock Method
		public void UnlockCivChallenge(string civChallenge)
		{
			Unlock(LockedData.LockedCivChallenges, UnlockedData.UnlockedCivChallenges, civChallenge);
		}
		
		public void UnlockNatureAsset(string asset)
		{
			Unlock(LockedData.LockedNatureAssets, UnlockedData.UnlockedNatureAssets, asset);
		}
		
		public void UnlockGiantAbility(string ability, int level)
		{
			// The unlocked level only ever goes up. With level 3 unlocked, a request for level 1
			// is not locked, so nothing is written and Serialize is not called.
			if(IsGiantAbilityLocked(ability, level))
			{
				UnlockedData.UnlockedGiantAbilities[ability] = level;
				UnlockedData.Serialize();
			}
		}
		#endregion
		
		#region Private Helper Methods
		private bool IsLocked(HashSet<string> lockables, HashSet<string> unlocked, string identifyableName)
		{
			return lockables.Contains(identifyableName) && !unlocked.Contains(identifyableName);
		}

		private void Unlock(HashSet<string> lockables, HashSet<string> unlockables, string identifyableName)
		{
			// An item that was never locked is not added to the unlocked set.
			if(IsLocked(lockables, unlockables, identifyableName))
			{
				unlockables.Add(identifyableName);
				UnlockedData.Serialize();
			}
		}
		#endregion
	}
}
