using System;
using System.Collections.Generic;
using System.Linq;
using Reus.Actions;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Challenges;
using Reus.Model.Giants;
using Reus.Model.Mines;
using QuaviBex;
using QuaviBex.Coroutines;
using QuaviBex.Extensions;

namespace Reus.Controller
{
	public partial class GameplayController : StepController
	{
		#region Internal Methods

		/// <summary>
		/// Coroutine that drives ordinary play. It registers prosperity thresholds, sets up a new
		/// game, and offers the intro hint. It then loops forever: each pass may show one-time hint
		/// dialogs and spawn a nomad, and it yields at least once per pass.
		/// </summary>
		private IEnumerator<object> NormalGameplay()
		{
			// These flags are local to this run of the coroutine. Each one stops its hint from
			// showing again in this session, even when the player closes the dialog without
			// pressing Ok and the saved setting stays on.
			var awarenessOfSymbiosis1 = false;
			var awarenessOfBadAnimals = false;
			var awarenessOfChallengeAspects = false;
			var awarenessOfNomads = false;
			var awarenessOfAwe = false;
			var awarenessOfDevelopments = false;
			var awarenessOfBG = false;
			var awarenessOfAmbaLimit = false;
			var awarenessOfSleep = false;
			
			// Sets the start point for the five-minute "nothing happens" warning in the loop. The
			// warning measures elapsed game time from this value.
			lastCoolEvent = planet.GameTime;
			Civilization.AllowBeggars = false;
			// The threshold set depends on the number of unlocks: 10 or more uses the first list,
			// 6 to 9 the second, and fewer the third. For example, 7 unlocks gives 5, 60, 150, 250
			// and so on. The three lists differ only below 900; more unlocks bring the early
			// thresholds closer together.
			if (UnlockManager.Instance.UnlockedUnlocks.Length >= 10)
			{
				planet.AddProsperityTrigger(5f);
				planet.AddProsperityTrigger(40f);
				planet.AddProsperityTrigger(100f);
				planet.AddProsperityTrigger(200f);
				planet.AddProsperityTrigger(300f);
				planet.AddProsperityTrigger(450f);
				planet.AddProsperityTrigger(900f);
				planet.AddProsperityTrigger(1100f);
				planet.AddProsperityTrigger(1500f);
				planet.AddProsperityTrigger(2200f);
				planet.AddProsperityTrigger(3500f);
				planet.AddProsperityTrigger(4500f);
				planet.AddProsperityTrigger(5500f);
				planet.AddProsperityTrigger(6500f);
				planet.AddProsperityTrigger(7500f);
				planet.AddProsperityTrigger(8500f);
				planet.AddProsperityTrigger(9500f);
				planet.AddProsperityTrigger(10500f);
			}
			else if (UnlockManager.Instance.UnlockedUnlocks.Length >= 6)
			{
				planet.AddProsperityTrigger(5f);
				planet.AddProsperityTrigger(60f);
				planet.AddProsperityTrigger(150f);
				planet.AddProsperityTrigger(250f);
				planet.AddProsperityTrigger(400f);
				planet.AddProsperityTrigger(550f);
				planet.AddProsperityTrigger(900f);
				planet.AddProsperityTrigger(1100f);
				planet.AddProsperityTrigger(1500f);
				planet.AddProsperityTrigger(2200f);
				planet.AddProsperityTrigger(3500f);
				planet.AddProsperityTrigger(4500f);
				planet.AddProsperityTrigger(5500f);
				planet.AddProsperityTrigger(6500f);
				planet.AddProsperityTrigger(7500f);
				planet.AddProsperityTrigger(8500f);
				planet.AddProsperityTrigger(9500f);
				planet.AddProsperityTrigger(10500f);
			}
			else
			{
				planet.AddProsperityTrigger(5f);
				planet.AddProsperityTrigger(60f);
				planet.AddProsperityTrigger(190f);
				planet.AddProsperityTrigger(350f);
				planet.AddProsperityTrigger(500f);
				planet.AddProsperityTrigger(700f);
				planet.AddProsperityTrigger(900f);
				planet.AddProsperityTrigger(1100f);
				planet.AddProsperityTrigger(1500f);
				planet.AddProsperityTrigger(2200f);
				planet.AddProsperityTrigger(3500f);
				planet.AddProsperityTrigger(4500f);
				planet.AddProsperityTrigger(5500f);
				planet.AddProsperityTrigger(6500f);
				planet.AddProsperityTrigger(7500f);
				planet.AddProsperityTrigger(8500f);
				planet.AddProsperityTrigger(9500f);
				planet.AddProsperityTrigger(10500f);
			}
			// Initialization and the camera move happen only for a fresh planet, so a loaded save
			// keeps its state and view. The camera moves toward the ocean giant's patch over 2.4
			// seconds.
			if (!planet.FromSaveGame)
			{
				InitializeNormalGameplay();
				Game.MoveCamera(planet.Giants.FirstOrDefault(g => g.Type == GiantType.Ocean).Patch, SetCameraTargetZoom.Towards, true, TimeSpan.FromSeconds(2.4f), null);
			}
			yield return null; // here to let the correct camera target be set

			// The intro dialog pauses gameplay while it is open. HintsIntro is cleared and saved
			// whatever the player answers, so this dialog appears once across sessions. The Yes/No
			// result is not read here.
			if (GlobalSettings.Instance.Hints.Hints && GlobalSettings.Instance.Hints.HintsIntro)
			{
				Game.Controller.IsGameplayPaused = true;
				yield return Game.Show(Localization.L.Get(LK.GENERAL_MESSAGE_INTRO_HINTS),
					true, DialogBoxButtons.YesNo).Wait();
				GlobalSettings.Instance.Hints.HintsIntro = false;
				GlobalSettings.Instance.Save();
				Game.Controller.IsGameplayPaused = false;
			}

			var prosperity = planet.ProsperityLevel;

			var speaktechAvailable = planet.Giants.FirstOrDefault(g => g.Type == GiantType.Ocean) != null;

			// The loop never exits on its own and ends only when the coroutine is stopped. A
			// waiting dialog suspends the whole loop until the dialog closes.
			while (true)
			{
				// When every giant holds four or more ambassadors, the planet's ambassador list is
				// emptied. This also happens when there are no giants, because Any is then false.
				// ToArray takes a snapshot first, so removing items does not break the
				// enumeration.
				if (!planet.Giants.Any(g => g.Ambassadors.Count < 4))
				{
					foreach (var ambassador in planet.Ambassadors.ToArray())
					{
						planet.Ambassadors.Remove(ambassador);
					}
				}

				var totalPopulation = planet.Civilizations.Aggregate(0f, (sum, civ) => sum + civ.Population + civ.Wealth + civ.Technology);
				var populationMark = Math.Floor(totalPopulation);

				// Every hint below follows the same steps: pause, show the dialog, wait, clear and
				// save the persisted flag only on Ok, mark it shown for this run, then unpause.
				// Several hints can appear one after another in the same pass.
				if (GlobalSettings.Instance.Hints.Hints)
				{
					// The sleep hint needs the time limit to be passed, meaning TimeLimit minus
					// GameTime is negative. It is also skipped in Freeplay.
					if (planet.TimeLimit - planet.GameTime < TimeSpan.FromSeconds(0) && GlobalSettings.Instance.Hints.HintsSleep && !awarenessOfSleep && planet.GameMode != GameMode.Freeplay)
					{
						Game.Controller.IsGameplayPaused = true;
						var box = Game.Show(HintHelper(LK.GENERAL_MESSAGE_INTRO_HINTS_HINTSLEEP),
							true, DialogBoxButtons.Ok);
						yield return box.Wait();
						if (box.Value == DialogBoxResult.Ok)
						{
							GlobalSettings.Instance.Hints.HintsSleep = false;
							GlobalSettings.Instance.Save();
						}
						awarenessOfSleep = true;
						Game.Controller.IsGameplayPaused = false;
					}
					// This fires when any challenge is still ongoing and its Progress exceeds 75%
					// of its Duration. For example, a challenge with Duration 100 triggers it once
					// Progress passes 75.
					if (planet.Challenges.Any(c => c.Progress > c.Duration * 0.75 && c.State == CivChallengeState.Ongoing) && GlobalSettings.Instance.Hints.HintAspects && !awarenessOfChallengeAspects)
					{
						Game.Controller.IsGameplayPaused = true;
    						var box = Game.Show(HintHelper(LK.GENERAL_MESSAGE_INTRO_HINTS_ASPECT_CHALLENGE),
    							true, DialogBoxButtons.Ok);
						yield return box.Wait();
						if (box.Value == DialogBoxResult.Ok)
						{
							GlobalSettings.Instance.Hints.HintAspects = false;
							GlobalSettings.Instance.Save();
						}
						awarenessOfChallengeAspects = true;
						Game.Controller.IsGameplayPaused = false;
					}
					// After 15 minutes of game time, this counts animals, special flora and mines
					// whose definitions allow at least two aspects. A total of 2 or less shows the
					// hint; for example, 1 animal and 1 mine make 2, which is enough.
					if (planet.GameTime >= TimeSpan.FromMinutes(15) && (planet.Animals.Animals.Count(a => a.SourceAsset.Definition.MaximumAspects >= 2) + planet.Flora.FloraAssets.Count(f => f.Definition.IsSpecial && f.Definition.MaximumAspects >= 2) + planet.Mines.Mines.Count(m => m.Definition.MaximumAspects >= 2)) <= 2 && GlobalSettings.Instance.Hints.HintTrans1 && !awarenessOfBadAnimals)
					{
						Game.Controller.IsGameplayPaused = true;
						var box = Game.Show(HintHelper(LK.GENERAL_MESSAGE_INTRO_HINTS_BADANIMALS),
							true, DialogBoxButtons.Ok);
						yield return box.Wait();
						if (box.Value == DialogBoxResult.Ok)
						{
							GlobalSettings.Instance.Hints.HintTrans1 = false;
							GlobalSettings.Instance.Save();
						}
						awarenessOfBadAnimals = true;
						Game.Controller.IsGameplayPaused = false;
					}
					// The symbiosis hint needs at least 10 minutes played and prosperity below
					// 100.
					if (planet.GameTime >= TimeSpan.FromMinutes(10)
							&& planet.Prosperity < 100
							&& GlobalSettings.Instance.Hints.HintSymbiosis1
							&& !awarenessOfSymbiosis1)
					{
						Game.Controller.IsGameplayPaused = true;
						var box = Game.Show(HintHelper(LK.GENERAL_MESSAGE_INTRO_HINTS_SYMBIOSIS1),
							true, DialogBoxButtons.Ok);
						yield return box.Wait();
						if (box.Value == DialogBoxResult.Ok)
						{
							GlobalSettings.Instance.Hints.HintSymbiosis1 = false;
							GlobalSettings.Instance.Save();
						}
						awarenessOfSymbiosis1 = true;
						Game.Controller.IsGameplayPaused = false;
					}
					// This triggers as soon as any one civilization reaches an Irresponsibility of
					// 30.
					if (planet.Civilizations.Any(c => c.Irresponsibility >= 30)
							&& GlobalSettings.Instance.Hints.HintAwe
							&& !awarenessOfAwe)
					{
						Game.Controller.IsGameplayPaused = true;
						var box = Game.Show(HintHelper(LK.GENERAL_MESSAGE_INTRO_HINTS_AWE_MOSAIC),
							true, DialogBoxButtons.Ok);
						yield return box.Wait();
						if (box.Value == DialogBoxResult.Ok)
						{
							GlobalSettings.Instance.Hints.HintAwe = false;
							GlobalSettings.Instance.Save();
						}
						awarenessOfAwe = true;
						Game.Controller.IsGameplayPaused = false;
					}
					// This hint is skipped for the rest of the run once the symbiosis hint has
					// been shown. Because the symbiosis hint can appear from minute 10, this one
					// at minute 12 only shows if that hint did not.
					if (planet.GameTime >= TimeSpan.FromMinutes(12)
					    && GlobalSettings.Instance.Hints.HintDevelopments
					    && !awarenessOfDevelopments
					    && !awarenessOfSymbiosis1
					    && planet.GameMode != GameMode.Freeplay)
					{
						Game.Controller.IsGameplayPaused = true;
						var box = Game.Show(HintHelper(LK.GENERAL_MESSAGE_INTRO_HINTS_FOURSTUFF),
							true, DialogBoxButtons.Ok);
						yield return box.Wait();
						if (box.Value == DialogBoxResult.Ok)
						{
							GlobalSettings.Instance.Hints.HintDevelopments = false;
							GlobalSettings.Instance.Save();
						}
						awarenessOfDevelopments = true;
						Game.Controller.IsGameplayPaused = false;
					}
					// The ambassador count is summed across all giants, so three ambassadors
					// spread over several giants also qualify.
					if (planet.Giants.Sum(g => g.Ambassadors.Count) >= 3
							&& !awarenessOfAmbaLimit
							&& GlobalSettings.Instance.Hints.HintAmba)
					{
						Game.Controller.IsGameplayPaused = true;
						var box = Game.Show(HintHelper(LK.GENERAL_MESSAGE_INTRO_HINTS_AMBALIM),
							true, DialogBoxButtons.Ok);
						yield return box.Wait();
						if (box.Value == DialogBoxResult.Ok)
						{
							GlobalSettings.Instance.Hints.HintAmba = false;
							GlobalSettings.Instance.Save();
						}
						awarenessOfAmbaLimit = true;
						Game.Controller.IsGameplayPaused = false;
					}

					//warn when nothing happens
					if (planet.GameTime - lastCoolEvent > TimeSpan.FromMinutes(5))
					{
						// Only the master Hints switch and awarenessOfBG gate this warning, and it
						// also requires that no challenge is ongoing. Pressing Ok clears
						// HintDoSomething. The text comes straight from the localizer rather than
						// through HintHelper.
						if (!planet.Challenges.Any(c => c.State == CivChallengeState.Ongoing) && awarenessOfBG == false)
						{
							Game.Controller.IsGameplayPaused = true;
							var box = Game.Show(Localization.L.Get(LK.GENERAL_MESSAGE_INTRO_HINTS_NOTHINGTODO),
								true, DialogBoxButtons.Ok);
							yield return box.Wait();
							if (box.Value == DialogBoxResult.Ok)
							{
								GlobalSettings.Instance.Hints.HintDoSomething = false;
								GlobalSettings.Instance.Save();
							}
							awarenessOfBG = true;
							Game.Controller.IsGameplayPaused = false;
						}
					}

				}
				// A nomad is considered when there are no civilizations or some nomads are still
				// available, no nomad is on the planet, and more than 5 seconds of game time have
				// passed since the last city was destroyed.
				if ((!planet.Civilizations.Any() || planet.AvailableNomads > 0) && planet.Nomads.Count == 0 && planet.GameTime - planet.LastCityDestroyed > TimeSpan.FromSeconds(5))
				{
					if (GlobalSettings.Instance.Hints.HintNomad)
					{
						// The nomad hint is limited to planets with one or two civilizations. A
						// planet with no civilizations can still reach the spawn below, but never
						// sees this hint.
						if ((GlobalSettings.Instance.Hints.Hints && !awarenessOfNomads && (planet.Civilizations.Count >= 1) && (planet.Civilizations.Count < 3)))
						{
							Game.Controller.IsGameplayPaused = true;
              var box = Game.Show(HintHelper(LK.GENERAL_MESSAGE_INTRO_HINTS_NOMADHINT),
								true, DialogBoxButtons.Ok);
              yield return box.Wait();
							if (box.Value == DialogBoxResult.Ok)
							{
								GlobalSettings.Instance.Hints.HintNomad = false;
								GlobalSettings.Instance.Save();
							}
							awarenessOfNomads = true;
							Game.Controller.IsGameplayPaused = false;
						}
					}

					var settlementPatch = ChooseSettlement(planet.CityCount < 1 ? 3f : 3f);
					// A null patch means no spot was chosen, so no nomad spawns on this pass. The
					// whole check runs again on the next pass.
					if (settlementPatch != null)
					{
						// Waits 3 seconds of planet time before spawning. The spawn conditions are
						// not checked again after the wait, and the loop does nothing else
						// meanwhile.
						yield return new WaitForSeconds(planet, 3f);
						SpawnNomad(settlementPatch, 0f);
					}

				}
				// Yielding once per pass keeps the loop from blocking. It runs again on the next
				// resume.
				yield return null;
			}
		}

		#endregion
	}

	/// <summary>
	/// Fixed level thresholds from level 1 up to MaxLevel 3. Only levels 1 and 2 have a next level.
	/// </summary>
	struct LevelProgression
	{
		public const int MaxLevel = 3;
		public const int ToLevel2 = 12;
		public const int ToLevel3 = 26;
		/// <summary>
		/// Returns the amount needed to leave the given level: 1 gives 12 and 2 gives 26. Any other
		/// level, including 3, throws ArgumentOutOfRangeException.
		/// </summary>
		public static int NeededForNextLevel(int currentLevel)
		{
			if (currentLevel == 1)
				return ToLevel2;
			if (currentLevel == 2)
				return ToLevel3;
			throw new ArgumentOutOfRangeException("Currently only level 1 & 2 are supported");
		}

		/// <summary>
		/// Returns true for the same levels that NeededForNextLevel accepts. Calling this first
		/// avoids that method's exception for level 3 or out-of-range values.
		/// </summary>
		public static bool CanLevel(int currentLevel)
		{
			return currentLevel == 1 || currentLevel == 2;
		}
	}
}
