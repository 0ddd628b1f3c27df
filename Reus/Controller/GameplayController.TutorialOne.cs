/*
 * A coroutine runs the first tutorial as one fixed script: it turns off beggars and the global UI,
 * then shows a chain of missions through SetMission and resumes only after
 * planet.Mission.WaitForTotalCompletion finishes for each one. Between missions it plays
 * letterboxed camera moves with input locked. It spawns the ocean, rock and forest giants with the
 * seven listed abilities switched off, then turns Absorb back on for one giant at a time. Missions
 * started with false as the last argument are not simply waited on: the script polls the planet
 * each pass until a condition holds, then sets HasNext and waits for completion. Modal dialogs
 * pause gameplay while shown, and TutorialFinished is set as the very last step.
 */
using System;
using System.Collections.Generic;
using QuaviBex.Coroutines;
using QuaviBex.Extensions;
using Reus.Actions;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Challenges;
using Reus.Model.Giants;
using Reus.Settings.Model;
using QuaviBex;
using QuaviBex.Input;
using QuaviBex.UI;

namespace Reus.Controller
{
	public partial class GameplayController : StepController
	{
		/// <summary>
		/// Each yield hands control back to the coroutine runner, so the tutorial's progress is
		/// kept entirely in this iterator's locals and position.
		/// </summary>
		IEnumerator<object> TutorialOne()
		{
			Civilization.AllowBeggars = false;
			Game.EnableGlobalUI(false);
			// SHOW EMPTY PLANET
			SetMission(LK.WelcomeMissionTitle, LK.WelcomeMissionDescription, LK.Null, LK.Null, true);
			
			yield return planet.Mission.WaitForTotalCompletion();
			
			SetMission(LK.GrowMissionTitle, LK.GrowMissionDescription, LK.GrowMission1, LK.GrowMission2, true);
			yield return planet.Mission.WaitForTotalCompletion();

			SetMission(LK.ConquerMissionTitle, LK.ConquerMissionDescription, LK.ConquerMission1, LK.ConquerMission2, true);
			yield return planet.Mission.WaitForTotalCompletion();
			
			SetMission(LK.ChallengesMissionTitle, LK.ChallengesMissionDescription, LK.Null, LK.Null, true);
			yield return planet.Mission.WaitForTotalCompletion();

			SetMission(LK.EnemiesMissionTitle, LK.EnemiesMissionDescription, LK.Null, LK.Null, true);
			yield return planet.Mission.WaitForTotalCompletion();

			// The mission is cleared before the cutscene, and the next SetMission call assigns a
			// fresh one.
			planet.Mission = null;
			
			
			// ENEMY GETS CLOSE TO PLANET
			Game.ShowLetterBox(true, null, GameplayActionBit.NonEssentials);
			// Letterbox and input lock go on together here and come off together before the next
			// mission, so the player cannot act during the scripted spawn.
			Game.EnableUserInput(false, GameplayActionBit.NonEssentials);
			// The returned future is not awaited here; the fixed three-second wait below matches
			// the three-second move instead.
			var setCameraFuture = Game.MoveCamera(planet.Surface[50],
																						SetCameraTargetZoom.NoZoom,
																						true, TimeSpan.FromSeconds(3));

			yield return new WaitForSeconds(planet, 3);

			// The ocean giant appears at the centre of patch 50, the patch the camera was just
			// sent to.
			oceanGiant = new Giant(planet, GiantType.Ocean, true);
			oceanGiant.Position = planet.Surface[50].RelativeCenterIndex;
			// All seven listed abilities start disabled; later steps re-enable only Absorb, and
			// only for one giant at a time.
			oceanGiant.Abilities[AbilitySlot.Absorb].IsEnabled = false;
			oceanGiant.Abilities[AbilitySlot.Chill].IsEnabled = false;
			oceanGiant.Abilities[AbilitySlot.Conquer].IsEnabled = false;
			oceanGiant.Abilities[AbilitySlot.Flood].IsEnabled = false;
			oceanGiant.Abilities[AbilitySlot.Grow].IsEnabled = false;
			oceanGiant.Abilities[AbilitySlot.Plant].IsEnabled = false;
			oceanGiant.Abilities[AbilitySlot.RockBuilder].IsEnabled = false;
			planet.Giants.Add(oceanGiant);

			yield return new WaitForSeconds(planet, 5);

			rockGiant = new Giant(planet, GiantType.Rock, true);
			// The rock giant starts 0.1 below the ocean giant's position, so the collision check
			// later needs that gap to close to within 0.02.
			rockGiant.Position = oceanGiant.Position - 0.1f;
			rockGiant.Abilities[AbilitySlot.Absorb].IsEnabled = false;
			rockGiant.Abilities[AbilitySlot.Chill].IsEnabled = false;
			rockGiant.Abilities[AbilitySlot.Conquer].IsEnabled = false;
			rockGiant.Abilities[AbilitySlot.Flood].IsEnabled = false;
			rockGiant.Abilities[AbilitySlot.Grow].IsEnabled = false;
			rockGiant.Abilities[AbilitySlot.Plant].IsEnabled = false;
			rockGiant.Abilities[AbilitySlot.RockBuilder].IsEnabled = false;

			// If the ocean giant is still on patch 50, this targets patch 40, which frames the
			// newly added rock giant.
			setCameraFuture = Game.MoveCamera(planet.Surface[oceanGiant.Patch.Index - 10],
																				SetCameraTargetZoom.NoZoom,
																				true, TimeSpan.FromSeconds(2));
			planet.Giants.Add(rockGiant);

			// Six seconds covers the two-second camera move plus time to watch the rock giant
			// appear.
			yield return new WaitForSeconds(planet, 6);
			
			Game.EnableUserInput(true, GameplayActionBit.NonEssentials);
			Game.ShowLetterBox(false, null, GameplayActionBit.NonEssentials);
			
			yield return new WaitForSeconds(planet, 1);

			SetMission(LK.EnemyMission, LK.EnemyMissionDescription, LK.Null, LK.Null, true);
			yield return planet.Mission.WaitForTotalCompletion();
			
			SetMission(LK.EnemyMission1, LK.EnemyMission1Description, LK.EnemyMission1Action1, LK.EnemyMission1Action2, true);
			yield return planet.Mission.WaitForTotalCompletion();
			
			SetMission(LK.EnemyMission2, LK.EnemyMission2Description, LK.EnemyMission2Action1, LK.EnemyMission2Action2, false);
			
			
			// The check passes when the two positions are within eps of each other. For example,
			// 10.0 against 10.015 counts as collided, but 10.0 against 10.03 does not.
			bool enemiesCollided = false;
			while (!enemiesCollided)
			{
				const float eps = 0.02f;
				if (oceanGiant.Position <= rockGiant.Position + eps
				    && oceanGiant.Position >= rockGiant.Position - eps)
				{
					enemiesCollided = true;
				}

				// This yields on every pass, including the one that set the flag, so the loop
				// exits one resume later.
				yield return null;
			}
			
			// The mission was started with false, so it is only allowed to advance here, once the
			// collision has been seen.
			planet.Mission.HasNext = true;
			yield return planet.Mission.WaitForTotalCompletion();
			
			SetMission(LK.EnemiesMissionChallengeTitle, LK.EnemiesMissionChallengeDescription, LK.Null, LK.Null, true);
			yield return planet.Mission.WaitForTotalCompletion();

			SetMission(LK.EnemiesMissionChallengeRainMissionTitle, LK.EnemiesMissionChallengeSnowMissionDescription, LK.EnemiesMissionChallengeSnowMissionAction1, LK.EnemiesMissionChallengeSnowMissionAction2, true);
			yield return planet.Mission.WaitForTotalCompletion();

			SetMission(LK.EnemiesMissionChallengeTitle2, LK.EnemiesMissionChallengeDescription2, LK.EnemyMission2Action1, LK.EnemyMission2Action2, true);
			yield return planet.Mission.WaitForTotalCompletion();
			
			// Only the ocean giant gets Absorb back; the rock and forest giants stay locked until
			// their own lessons.
			oceanGiant.Abilities[AbilitySlot.Absorb].IsEnabled = true;
			
			SetMission(LK.EnemiesMissionChallengeBattle, LK.EnemiesMissionChallengeBattleDescription, LK.EnemiesMissionChallengeBattle1, LK.EnemiesMissionChallengeBattle2, false);
			
			bool rockGrown = false;
			while (!rockGrown)
			{
				// The whole surface is scanned on each pass with no early break, and any single
				// desert patch satisfies the wait.
				foreach (var p in planet.Surface)
				{
					if (p.Type == PatchType.Desert)
					{
						rockGrown = true;
					}
				}
				// This yields only while no desert exists, so unlike the collision loop it exits
				// without an extra pass.
				if (!rockGrown)
				{
					yield return null;
				}
			}

			// This gives four seconds to see the result before the mission may advance.
			yield return new WaitForSeconds(planet, 4);
			
			planet.Mission.HasNext = true;
			yield return planet.Mission.WaitForTotalCompletion();

			{
				var dialog = Game.Show(Reus.Localization.L.Get(Reus.Localization.LK.DialogEndGameFirstWin), true, DialogBoxButtons.Ok);
				// Gameplay stays paused exactly as long as the dialog is waiting for OK.
				Game.Controller.IsGameplayPaused = true;
				yield return dialog.Wait();
				Game.Controller.IsGameplayPaused = false;
			}
			
			Game.EnableUserInput(false, GameplayActionBit.NonEssentials);
			Game.ShowLetterBox(true, null, GameplayActionBit.NonEssentials);
			
			forestGiant = new Giant(planet, GiantType.Forest, true);
			// The forest giant mirrors the rock giant, sitting 0.1 above the ocean giant instead
			// of below.
			forestGiant.Position = oceanGiant.Position + 0.1f;
			forestGiant.Abilities[AbilitySlot.Absorb].IsEnabled = false;
			forestGiant.Abilities[AbilitySlot.Chill].IsEnabled = false;
			forestGiant.Abilities[AbilitySlot.Conquer].IsEnabled = false;
			forestGiant.Abilities[AbilitySlot.Flood].IsEnabled = false;
			forestGiant.Abilities[AbilitySlot.Grow].IsEnabled = false;
			forestGiant.Abilities[AbilitySlot.Plant].IsEnabled = false;
			forestGiant.Abilities[AbilitySlot.RockBuilder].IsEnabled = false;

			setCameraFuture = Game.MoveCamera(planet.Surface[oceanGiant.Patch.Index + 10],
																				SetCameraTargetZoom.NoZoom,
																				true, TimeSpan.FromSeconds(2));
			// The two-second wait matches the camera move, so the forest giant is added only once
			// the camera has arrived.
			yield return new WaitForSeconds(planet, 2);
			
			planet.Giants.Add(forestGiant);

			yield return new WaitForSeconds(planet, 5);
			
			Game.ShowLetterBox(false, null, GameplayActionBit.NonEssentials);
			Game.EnableUserInput(true, GameplayActionBit.NonEssentials);
			
			SetMission(LK.OceanMission, LK.OceanMissionDescription, LK.OceanAction1, LK.OceanAction2, true);
			yield return planet.Mission.WaitForTotalCompletion();

			SetMission(LK.ForestMission, LK.ForestMissionDescritpion, LK.ForestAction1, LK.ForestAction2, true);
			yield return planet.Mission.WaitForTotalCompletion();

			forestGiant.Abilities[AbilitySlot.Absorb].IsEnabled = true;

			SetMission(LK.ForestMission2, LK.ForestMission2Description, LK.ForestAction21, LK.ForestAction22, false);
			
			bool forestGrown = false;
			// This uses the same scan as the desert wait; any forest patch ends it.
			while (!forestGrown)
			{
				foreach (var p in planet.Surface)
				{
					if (p.Type == PatchType.Forest)
					{
						forestGrown = true;
					}
				}
				if (!forestGrown)
				{
					yield return null;
				}
			}

			yield return new WaitForSeconds(planet, 5);
			
			planet.Mission.HasNext = true;
			yield return planet.Mission.WaitForTotalCompletion();


			{
				var dialog = Game.Show(Reus.Localization.L.Get(Reus.Localization.LK.DialogEndGameFirstLose), true, DialogBoxButtons.Ok);
				Game.Controller.IsGameplayPaused = true;
				yield return dialog.Wait();
				Game.Controller.IsGameplayPaused = false;
			}

			
			// The camera targets whatever patch the rock giant is on now, since it may have moved
			// during play.
			setCameraFuture = Game.MoveCamera(rockGiant.Patch,
																				SetCameraTargetZoom.NoZoom,
																				true, TimeSpan.FromSeconds(3));
			rockGiant.Abilities[AbilitySlot.Absorb].IsEnabled = true;
			
			SetMission(LK.HumanityMission, LK.HumanityMissionDescription, LK.HumanityAction1, LK.HumanityAction2, false);

			bool humans = false;
			// The wait ends as soon as any patch has a non-null Owner.
			while (!humans)
			{
				foreach (var p in planet.Surface)
				{
					if (p.Owner != null)
					{
						humans = true;
					}
				}
				if (!humans)
				{
					yield return null;
				}
			}

			yield return new WaitForSeconds(planet, 6);
			
			planet.Mission.HasNext = true;
			yield return planet.Mission.WaitForTotalCompletion();


			{
				var dialog = Game.Show(Reus.Localization.L.Get(Reus.Localization.LK.DialogEndGame), true, DialogBoxButtons.Ok);
				Game.Controller.IsGameplayPaused = true;
				yield return dialog.Wait();
				Game.Controller.IsGameplayPaused = false;
			}

			SetMission(LK.HumanityChallenge, LK.HumanityChallengeDescription, LK.HumanityChallengeAction1, LK.HumanityChallengeAction2, false);

			// The loop keeps running while more than 50 patches are wasteland. For example, 51
			// wasteland patches keep it going, and 50 ends it.
			bool allAreCivilization = true;
			while (allAreCivilization)
			{
				int lifeCount = 0;
				foreach (var p in planet.Surface)
				{
					if (p.Type == PatchType.Wasteland)
					{
						lifeCount++;
					}
				}
				
				if (lifeCount <= 50)
				{
					allAreCivilization = false;
				}

				// The yield also runs on the pass that clears the flag, so the mission advances
				// one resume later.
				yield return null;
			}
			planet.Mission.HasNext = true;
			yield return planet.Mission.WaitForTotalCompletion();
			
			// ENDGAME 1
			planet.Mission = null;

			yield return new WaitForSeconds(planet, 1);
			Game.EnableUserInput(false, GameplayActionBit.NonEssentials);
			Game.ShowLetterBox(true, null, GameplayActionBit.NonEssentials);

			setCameraFuture = Game.MoveCamera(forestGiant.Patch,
																				SetCameraTargetZoom.HighZoom,
																				true, TimeSpan.FromSeconds(3));
			// Unlike the earlier moves, this one waits on the future itself, so the three-second
			// pan to the forest giant finishes before the ten-second pan to the rock giant starts.
			yield return QuaviBex.Extensions.IAsyncEx.Wait(setCameraFuture); // wait until camera moves
			
			setCameraFuture = Game.MoveCamera(rockGiant.Patch,
																				SetCameraTargetZoom.HighZoom,
																				true, TimeSpan.FromSeconds(10));
			yield return QuaviBex.Extensions.IAsyncEx.Wait(setCameraFuture); // wait until camera moves

			Game.ShowLetterBox(false, null, GameplayActionBit.NonEssentials);
			Game.EnableUserInput(true, GameplayActionBit.NonEssentials);

			{
				// This final dialog pauses gameplay the same way the earlier end-of-step dialogs
				// do.
				var dialog = Game.Show(Reus.Localization.L.Get(Reus.Localization.LK.DialogStartChallenges), true, DialogBoxButtons.Ok);
				Game.Controller.IsGameplayPaused = true;
				yield return dialog.Wait();
				Game.Controller.IsGameplayPaused = false;
			}

			yield return null;

			// This is reached only after every mission, loop and dialog above has completed in
			// order.
			TutorialFinished = true;
		}
	}
}
