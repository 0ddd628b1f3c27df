/*
 * Tracks which in-game and end-game unlockables the player has earned, and derives a player level
 * from how many end-game ones are unlocked. Initialize registers every unlockable into one of two
 * lists, attaches descriptions by name and locks the data of per-level rewards. For each planet,
 * InitializeGame arms the conditions of still-locked in-game unlocks, Tick polls them and drops
 * each one that becomes unlocked, and UninitializeGame disarms the rest. End-game conditions are
 * checked only against a finished planet. SyncFromAchievements copies achievement flags onto
 * unlockables, then SyncLevelUp recomputes Level, whose setter pushes the value to
 * GlobalLockManager as the giant ability cap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.Achievement;
using Reus.IO;
using Reus.Model;
using Reus.Settings.View;
using Reus.Unlock;
using Reus.Unlock.UnlockConditions;
using Reus.Unlock.Unlocks.EndGame;
using Reus.Unlock.Unlockables;
using QuaviBex;
using Reus.Unlock.Unlocks.InGame;
using QuaviBex.Extensions;

namespace Reus.Controller { 
	public class UnlockManager : Singleton<UnlockManager> , IUnlockService {
		public List<Unlockable<EndGameUnlockCondition>> EndGameUnlocks {
			get { return this.endGameUnlocks; }
		}

		public List<Unlockable<InGameUnlockCondition>> InGameUnlocks {
			get { return this.inGameUnlocks; }
		}

		/// <summary>
		/// One reward array per level slot: slot k holds the rewards granted on reaching level k +
		/// 1, which is how both SyncLevelUp and LevelUp index it.
		/// </summary>
		public List<IActualUnlockable[]> LevelUnlocks { get; private set; }

		private HashSet<Guid> UsedGuids { get; set; }

		private readonly List<Unlockable<InGameUnlockCondition>> inGameUnlocks = new List<Unlockable<InGameUnlockCondition>>();
		private readonly List<Unlockable<EndGameUnlockCondition>> endGameUnlocks = new List<Unlockable<EndGameUnlockCondition>>();
		/// <summary>
		/// In-game unlockables whose conditions are armed for the current planet: InitializeGame
		/// fills it, Tick prunes it as they unlock, and UninitializeGame empties it.
		/// </summary>
		private readonly List<Unlockable<InGameUnlockCondition>> gameUnlocks = new List<Unlockable<InGameUnlockCondition>>();
		
		public UnlockManager() { 
			// The field starts at 0, so this assignment passes the setter's equality check and
			// sets the giant ability cap to 1 from the start.
			Level = 1;

			this.UsedGuids = new HashSet<Guid>();
			this.LevelUnlocks = new List<IActualUnlockable[]>();
			// Every slot starts as the same empty array instance, which is harmless because an
			// empty array has nothing to change. Initialize later overwrites slots 0 to 2, so
			// MaxLevel must be at least 3 or those writes throw.
			this.LevelUnlocks.AddRange(Enumerable.Repeat(new IActualUnlockable[0], LevelProgression.MaxLevel));
		}

		private int level;
		public int Level { 
			get { return this.level; }
			private set { 
				// Skips the GlobalLockManager write when the level does not change.
				if (this.level == value) { 
					return;
				}
				
				this.level = value;

				Singleton<GlobalLockManager>.Instance.MaxGiantAbilityLevel = this.level;
			}
		}

		/// <summary>
		/// Meant to run once: a second call would register every unlockable again, so name lookups
		/// and counts would see duplicates. Registration order is kept by the stable sorts in
		/// LockedUnlocks and UnlockedUnlocks as the final tie-break. Unlockables with no
		/// description of the same name keep a null Description.
		/// </summary>
		public void Initialize(UnlockDescription[] descriptions) {
            AddInGameUnlock(new Farming());
			AddInGameUnlock(new Commerce());
			AddInGameUnlock(new MetalCasting());
			AddInGameUnlock(new Writing());
			AddInGameUnlock(new Paganism());
			AddInGameUnlock(new TraditionalMedicine());
			AddInGameUnlock(new Calendar());
			AddInGameUnlock(new Theology());
			AddInGameUnlock(new Construction());
			AddInGameUnlock(new Alchemy());
			AddInGameUnlock(new Education());
			AddInGameUnlock(new TradeRoute());
			AddInGameUnlock(new Feudalism());
			AddEndGameUnlock(new ForestTribe());
			AddEndGameUnlock(new ClassicalEra());
			AddInGameUnlock(new Currency());
			AddEndGameUnlock(new ChosenPeople());
			AddEndGameUnlock(new Aristocracy());
			AddEndGameUnlock(new DesertTribe());
			AddEndGameUnlock(new Physics());
			AddInGameUnlock(new QuestionableEthics());
			AddEndGameUnlock(new Agriculture());
			AddEndGameUnlock(new SwampTribe());
			AddEndGameUnlock(new Vitality());
			AddInGameUnlock(new Theocracy());
			AddInGameUnlock(new Fascism());
			AddInGameUnlock(new Geology());
			AddInGameUnlock(new Sailing());
			AddInGameUnlock(new Shipwrighting());
			AddInGameUnlock(new Navigation());
			AddInGameUnlock(new LordsOfTheSea());
			AddInGameUnlock(new Colonization());
			AddInGameUnlock(new LongLiveTheKing());
			AddInGameUnlock(new Astronomy());
			AddInGameUnlock(new ScientificMethod());
			AddInGameUnlock(new VentureCapital());
			AddInGameUnlock(new MarketRevolution());
			AddInGameUnlock(new Entertainment());
			AddInGameUnlock(new PinnacleOfCulture());
			AddInGameUnlock(new Alloys());
			AddInGameUnlock(new Machinery());
			AddInGameUnlock(new ModernMedicine());
			AddInGameUnlock(new UniversalHealthcare());
			AddEndGameUnlock(new GenesisEra());
			AddEndGameUnlock(new Civilized());
			AddEndGameUnlock(new Specialization());
			AddEndGameUnlock(new SpecializedEconomy());
			AddEndGameUnlock(new FiscalMilitaryState());
			AddEndGameUnlock(new PostClassicalEra());
			AddEndGameUnlock(new FishingVillage());
			AddEndGameUnlock(new DevelopingEra());
			AddEndGameUnlock(new VibrantEra());
			AddEndGameUnlock(new BoomingEra());
			AddEndGameUnlock(new FantasticEra());
			AddEndGameUnlock(new GoldenEra());
			AddEndGameUnlock(new DesertTown());
			AddEndGameUnlock(new DesertCity());
			AddEndGameUnlock(new ForestTown());
			AddEndGameUnlock(new ForestCity());
			AddEndGameUnlock(new SwampTown());
			AddEndGameUnlock(new SwampCity());
			AddEndGameUnlock(new MiningCommunity());
			AddEndGameUnlock(new FarmingCommunity());
			AddEndGameUnlock(new HunterCommunity());
			AddEndGameUnlock(new GreatDevelopment());
			AddEndGameUnlock(new WorldEconomy());
			AddEndGameUnlock(new LegendaryWarriors());
			AddEndGameUnlock(new AbundantWorld());
			AddEndGameUnlock(new RichWorld());
			AddEndGameUnlock(new AdvancedWorld());
			AddEndGameUnlock(new MountainTown());
			AddEndGameUnlock(new HarborTown());
			AddEndGameUnlock(new DividedPlanet());
			AddEndGameUnlock(new GreatVitality());
			AddEndGameUnlock(new Capital());
			AddEndGameUnlock(new Survivor());
			AddEndGameUnlock(new Tutorial1());
			AddEndGameUnlock(new Tutorial2());
			AddEndGameUnlock(new Tutorial3());
			AddInGameUnlock(new PlantationAchievement());
			AddEndGameUnlock(new SuperiorDevelopment());
			AddEndGameUnlock(new CanyonCity());
			AddEndGameUnlock(new FirstWorld());
			AddEndGameUnlock(new GrandEra());
			AddEndGameUnlock(new GreatEra());
			AddEndGameUnlock(new IndustrialRevolution());
			AddEndGameUnlock(new MassProduction());
			AddEndGameUnlock(new ModernAgriculture());
			AddEndGameUnlock(new ModernBanking());
			AddEndGameUnlock(new ModernPhysics());
			AddEndGameUnlock(new Noble());
			AddEndGameUnlock(new NuclearEnergy());
			AddEndGameUnlock(new Overgrowth());
			AddEndGameUnlock(new Overpopulation());
			AddEndGameUnlock(new ParadiseIsland());
			AddEndGameUnlock(new Peaceful());
			AddEndGameUnlock(new PrinceofOrange());
			AddEndGameUnlock(new Royalty());
			AddEndGameUnlock(new SuperiorVitality());
			AddEndGameUnlock(new Treasury());
			AddEndGameUnlock(new Utopia());
			AddEndGameUnlock(new ViolentVictory());
			AddEndGameUnlock(new AncientCivilization());
			AddEndGameUnlock(new DiverseTown());
			AddInGameUnlock(new FreshMountainAir());
			AddInGameUnlock(new FantasticView());
			AddInGameUnlock(new ApresSki());
			AddInGameUnlock(new ForTheGods());
			AddInGameUnlock(new FamousVictory());
			AddEndGameUnlock(new OneHBronze());
			AddEndGameUnlock(new OneHGold());
			AddEndGameUnlock(new OneHSilver());
			AddEndGameUnlock(new ForestChallengeBronze());
			AddEndGameUnlock(new ForestChallengeGold());
			AddEndGameUnlock(new ForestChallengeSilver());
			AddEndGameUnlock(new DesertChallengeBronze());
			AddEndGameUnlock(new DesertChallengeGold());
			AddEndGameUnlock(new DesertChallengeSilver());
			AddEndGameUnlock(new SwampChallengeBronze());
			AddEndGameUnlock(new SwampChallengeGold());
			AddEndGameUnlock(new SwampChallengeSilver());

			this.LevelUnlocks[0] = new IActualUnlockable[0];
			this.LevelUnlocks[1] = new IActualUnlockable[] { new CivChallengeUnlockable("Hamlet"),
															 new CivChallengeUnlockable("Circus"),
															 new CivChallengeUnlockable("Blast Furnace"),
															 new CivChallengeUnlockable("Apothecary"),
															 new CivChallengeUnlockable("Observatory"),
															 new CivChallengeUnlockable("Bank") };
			this.LevelUnlocks[2] = new IActualUnlockable[0];

			//Set descriptions
			this.inGameUnlocks.Concat<IUnlockable>(this.endGameUnlocks).Join(descriptions, 
				                                                 a => a.Name, b => b.Name, 
																 (u, d) => new Tuple<IUnlockable, UnlockDescription>(u, d))
                                                          .Foreach(a => a.Item1.Description = a.Item2);

			//Lock the data of all level unlocks
			foreach (IActualUnlockable unlockable in this.LevelUnlocks.SelectMany(s => s)) {
				// Locked here so rewards stay unavailable until SyncLevelUp or LevelUp calls
				// UnlockData for the level that owns them.
				unlockable.LockData();
			}
		}

		public void Serialize() {
		}

		public void Deserialize() {
		}

		/// <summary>
		/// Returns false when no registered in-game unlock has the saved name, so an unknown entry
		/// can be skipped. A loaded unlocked state is applied through Unlock, and its condition is
		/// torn down so it stops watching the game. The name is read before the try, so a failure
		/// there is not rewrapped, while any exception from the lookup or Deserialize is rethrown
		/// with the original as inner exception.
		/// </summary>
		private bool DeserializeInGameUnlocks(TokenDictionary unlock) { 
			string name = ((Token)unlock).GetValue<string>("Name");

			try { 
				Unlockable<InGameUnlockCondition> ingameUnlock = this.inGameUnlocks.Find(u => u.Name == name);

				if (ingameUnlock == null) { 
					return false;
				}

				ingameUnlock.Deserialize(unlock);

				if (ingameUnlock.IsUnlocked) { 
					ingameUnlock.Unlock();

					if (ingameUnlock.Condition != null) { 
						ingameUnlock.Condition.Uninitialize();
					}
				}

				return true;
			} catch (Exception e) { 
				throw new ArgumentNullException("No name attribute found for unlock token, corrupted file?", e);
			}
		}

		/// <summary>
		/// Same flow as the in-game variant, but with no condition teardown, because end-game
		/// conditions are only evaluated and never armed.
		/// </summary>
		private bool DeserializeEndGameUnlocks(TokenDictionary unlock) { 
			string name = ((Token)unlock)["Name"].GetValue<string>(null);

			try { 
				Unlockable<EndGameUnlockCondition> endGameUnlock = this.endGameUnlocks.Find(u => u.Name == name);

				if (endGameUnlock == null) { 
					return false;
				}

				endGameUnlock.Deserialize(unlock);

				if (endGameUnlock.IsUnlocked) { 
					endGameUnlock.Unlock();
				}

				return true;
			} catch (Exception e) { 
				throw new ArgumentNullException("No name attribute found for unlock token, corrupted file?", e);
			}
		}

		protected Unlockable<InGameUnlockCondition> AddInGameUnlock(Unlockable<InGameUnlockCondition> unlockable) {
			this.inGameUnlocks.Add(unlockable);
			return unlockable;
		}

		protected Unlockable<EndGameUnlockCondition> AddEndGameUnlock(Unlockable<EndGameUnlockCondition> unlockable) {
			this.endGameUnlocks.Add(unlockable);
			return unlockable;
		}

		public void UnlockAll() {
			foreach (Unlockable<InGameUnlockCondition> unlockable in this.inGameUnlocks) { 
				unlockable.Unlock();
			}

			foreach (Unlockable<EndGameUnlockCondition> unlockable in this.endGameUnlocks) {
				unlockable.Unlock();
			}
		}
		
		/// <summary>
		/// Only still-locked entries are armed, and Condition is dereferenced without a null check.
		/// Calling this again without UninitializeGame would add the same entries to gameUnlocks
		/// twice.
		/// </summary>
		public void InitializeGame(PlanetController controller) {
			foreach (Unlockable<InGameUnlockCondition> unlockable in inGameUnlocks) {
				if (!unlockable.IsUnlocked) { 
					unlockable.Condition.Initialize(controller);
					gameUnlocks.Add(unlockable);
				}
			}
		}
		
		/// <summary>
		/// Walks a snapshot copy because entries are removed from gameUnlocks inside the loop,
		/// which would break a live enumerator. Each condition is ticked before IsUnlocked is read,
		/// so a tick that satisfies it is picked up in the same frame. Serialize runs at most once
		/// per tick, and only when something unlocked.
		/// </summary>
		protected void Tick(GameTime gameTime) {
			int unlockedCount = 0;

			foreach (Unlockable<InGameUnlockCondition> unlockable in this.gameUnlocks.ToArray()) {
				TickableUnlockCondition condition = unlockable.Condition as TickableUnlockCondition;

				if (condition != null) { 
					condition.Tick();
				}

				if (unlockable.IsUnlocked) { 
					unlockedCount++;

					if (unlockable.Condition != null) { 
						unlockable.Condition.Uninitialize();
					}

					this.gameUnlocks.Remove(unlockable);
				}
			}

			if (unlockedCount > 0) { 
				Serialize();
			}
		}
		
		/// <summary>
		/// Tears down every condition still armed, then clears the list so the next InitializeGame
		/// starts fresh.
		/// </summary>
		public void UninitializeGame() {
			foreach (Unlockable<InGameUnlockCondition> unlockable in gameUnlocks) { 
				if (unlockable.Condition != null) { 
					unlockable.Condition.Uninitialize();
				}
			}

			gameUnlocks.Clear();
		}

		/// <summary>
		/// Only reports which end-game unlockables the planet satisfies and unlocks none of them.
		/// For example, at Level 2 entries of level 1 and 2 are checked and level 3 entries are
		/// skipped. Entries with level 4 are also checked whatever the current Level is.
		/// </summary>
		public Unlockable<EndGameUnlockCondition>[] CheckEndGameUnlocks(Planet planet, out IActualUnlockable[] levelUpUnlocks) {
			List<Unlockable<EndGameUnlockCondition>> result = new List<Unlockable<EndGameUnlockCondition>>();
			List<IActualUnlockable> levelUp = new List<IActualUnlockable>();

			//Only check endgame unlocks that can actually be unlocked
			foreach (Unlockable<EndGameUnlockCondition> unlockable in endGameUnlocks.FindAll(unlockable => unlockable.Level <= this.Level)) {
                if (unlockable.Condition.Check(planet)) {
                    result.Add(unlockable);
                }
			}

			if (endGameUnlocks.Any(u => u.Level == 4)) { 
				foreach (Unlockable<EndGameUnlockCondition> unlockable in endGameUnlocks.FindAll(unlockable => unlockable.Level == 4)) { 
					if (unlockable.Condition.Check(planet)) {
						result.Add(unlockable);
					}
				}
			}

			Serialize();
			levelUpUnlocks = levelUp.ToArray();
			return result.ToArray();
		}

		public void SetLevelAchievement(int i, bool val) {
			Reus.Model.Achievements ach;
			// Builds the enum member name from the level, for example 3 gives Level_up_3, and
			// parses it without regard to case.
			Enum.TryParse(string.Format("Level_up_{0}", i), true, out ach);

			Application.Instance.Achievements[ach].IsSet = val;
		}

		public void SyncFromAchievements() {
			foreach(IAchievement<Reus.Model.Achievements> achievement in (IEnumerable<IAchievement<Reus.Model.Achievements>>)Application.Instance.Achievements) { 
				// The end-game list is searched first, so if both lists hold an entry with the
				// same achievement name, the end-game one wins.
				IUnlockable item = (IUnlockable) this.endGameUnlocks.Find(u => u.Achievement == achievement.Name) ?? 
								   (IUnlockable) this.inGameUnlocks.Find(u => u.Achievement == achievement.Name);

				if (item != null) {
					if (achievement.IsSet) {
						item.Unlock();
					} else {
						// A cleared achievement relocks only entries that are currently unlocked.
						if (item.IsUnlocked) {
							item.Lock();
						}
					}
				}
			}

			SyncLevelUp();
			Serialize();
		}

		/// <summary>
		/// The loop does not stop at the first threshold that is missed, so level ends as the
		/// highest i + 1 whose threshold is met. For example, if NeededForNextLevel(1) were 5,
		/// NeededForNextLevel(2) were 12 and 7 end-game unlocks were unlocked, level would end at
		/// 2.
		/// </summary>
		public void SyncLevelUp() {
			int level = 1;
			for (int i = 1; i < LevelProgression.MaxLevel; i++) {
				if (this.endGameUnlocks.Count(unlockable => unlockable.IsUnlocked) >=
					LevelProgression.NeededForNextLevel(i)) {
					SetLevelAchievement(i + 1, true);

					level = i + 1;
				}
			}

			// Only when the computed level drops below the current one but stays above 1, the
			// level achievements for every index from level through MaxLevel are cleared.
			if (level < Level && level > 1) {
				for (int i = level; i <= LevelProgression.MaxLevel; i++) {
					SetLevelAchievement(i, false);
				}
			}

			// Grants the rewards of slots 0 to level - 1. Rewards of higher slots are not relocked
			// here.
			foreach (IActualUnlockable unlockable in this.LevelUnlocks.Take(level).SelectMany(s => s)) {
				unlockable.UnlockData();
			}

			// Assigned last, so the setter updates the giant ability cap only after the
			// achievements and rewards are in place.
			Level = level;
		}

		public string[] LockedUnlocks { 
			get { 
				// Sorted by Level and then by description SubLevel, with a missing description
				// counted as 0. The stable sort keeps registration order for ties.
				return this.endGameUnlocks.Where(u => !u.IsUnlocked).OrderBy(u => u.Level).ThenBy(u => u.Description == null ? 0 : u.Description.SubLevel).Select(u => u.Name).ToArray(); }
		}

		public string[] UnlockedUnlocks { 
			get { 
				return this.endGameUnlocks.Where(u => u.IsUnlocked).OrderBy(u => u.Level).ThenBy(u => u.Description == null ? 0 : u.Description.SubLevel).Select(u => u.Name).ToArray(); }
		}

		/// <summary>
		/// Gives the end-game unlocks still missing for the next level: needing 10 with 7 unlocked
		/// returns 3. It goes negative if more than the threshold are unlocked, and returns -1 when
		/// LevelProgression says this level cannot advance.
		/// </summary>
		public int GetLevelupAchievementCount() {
			if (LevelProgression.CanLevel(this.Level)) { 
				return LevelProgression.NeededForNextLevel(this.Level) - UnlockedUnlocks.Length;
			}

			return -1;
		}

		public bool CanLevel {
			get { return LevelProgression.CanLevel(this.Level); }
		}

		/// <summary>
		/// Level is raised first, so the achievement and the LevelUnlocks slot both refer to the
		/// new level. For example, going from 1 to 2 sets the level 2 achievement and unlocks slot
		/// 1, the six CivChallengeUnlockable rewards.
		/// </summary>
		public void LevelUp() {
			if (!this.CanLevel) { 
				throw new InvalidOperationException();
			}

			Level = this.Level + 1;
			SetLevelAchievement(this.Level, true);

			foreach (IActualUnlockable unlockable in this.LevelUnlocks[this.Level - 1]) {
				unlockable.UnlockData();
			}
		}

	}
}
