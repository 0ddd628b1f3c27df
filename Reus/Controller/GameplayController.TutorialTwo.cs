/*
 * Runs the second tutorial as one long coroutine that the controller steps through by the objects
 * it yields. The script alternates between setting a mission and waiting for it to complete, short
 * cutscenes, and polling loops that check the planet every frame or every few seconds until the
 * player has made a required change. Across these steps it spawns the three giants and turns
 * single abilities on and off, so the player can only use the ability the current step is about.
 * It also waits for civilizations to be founded and spawns challenges for them. Its own fields
 * oceanGiant, forestGiant and rockGiant are written here and read again in later steps, so the
 * order of the steps matters.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using Reus.Actions;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Challenges;
using Reus.Model.Giants;
using Reus.Model.Missions;
using Reus.Settings.Model;
using QuaviBex.Extensions;

#endregion

namespace Reus.Controller
{
	public partial class GameplayController : StepController
	{
		/// <summary>
		/// Each yield hands control back to the caller: a mission wait, a WaitForSeconds, an async
		/// dialog or camera wait, or null for a single frame. Locals such as civ, desertCiv,
		/// wisdoms and shrine are captured in one step and used in later ones, so steps can't be
		/// reordered freely.
		/// </summary>
		private IEnumerator<object> TutorialTwo()
		{
			// Beggars, the data layer and the global UI are switched off before the first mission
			// and stay off for the whole script, since nothing here turns them back on.
			Civilization.AllowBeggars = false;
			Game.EnableDatalayer(false);
			Game.EnableGlobalUI(false);

			// A quick 0.2 second move to a close zoom over patch 50, the same patch the ocean
			// giant is spawned on later.
			var camAsync = Game.MoveCamera(planet.Surface[50], SetCameraTargetZoom.Close, true, duration: TimeSpan.FromSeconds(0.2));

			this.SetMission(LK.Tut2Mission1Title, LK.Tut2Mission1Text, LK.Tut2Mission1Input1, LK.Tut2Mission1Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission2Title, LK.Tut2Mission2Text);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission3Title, LK.Tut2Mission3Text);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission4Title, LK.Tut2Mission4Text);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			// Input is blocked and the letterbox shown for the giant-spawning cutscene. Both are
			// undone once the two giants are in place.
			Game.EnableUserInput(false);
			Game.ShowLetterBox(true);

			// The mission is cleared so that no mission is shown during the cutscene.
			this.planet.Mission = null;

			// The camera pulls back to medium zoom over three seconds, and the wait below ends
			// before that move has finished.
			camAsync = Game.MoveCamera(planet.Surface[50], SetCameraTargetZoom.Medium, true, duration: TimeSpan.FromSeconds(3));
			yield return new WaitForSeconds(this.planet, 2);

			// Spawn the ocean giant.
			this.oceanGiant = new Giant(this.planet, GiantType.Ocean, true);
			// The giant is placed at the center of the same patch the camera was moved to.
			this.oceanGiant.Position = this.planet.Surface[50].RelativeCenterIndex;
			this.oceanGiant.Abilities[AbilitySlot.SpreadDestroy].IsEnabled = false; // Disable these abilities because we don't want the player to be able to spread across the whole map.
			this.oceanGiant.Abilities[AbilitySlot.SubPatchSize].IsEnabled = false;
			this.oceanGiant.Abilities[AbilitySlot.SpawnClam].IsEnabled = false;
			this.oceanGiant.Abilities[AbilitySlot.EffectImpact].IsEnabled = false;
			this.oceanGiant.Abilities[AbilitySlot.RainPower].IsEnabled = false;
			this.oceanGiant.Abilities[AbilitySlot.Elevate].IsEnabled = false;
			this.oceanGiant.Abilities[AbilitySlot.LightningSpawn].IsEnabled = false;
			// The giant is added to the planet only after its abilities are set up, so it never
			// appears with the full set.
			this.planet.Giants.Add(this.oceanGiant);

			yield return new WaitForSeconds(this.planet, 3);

			// Spawn the forest giant.
			camAsync = Game.MoveCamera(planet.Surface[40], SetCameraTargetZoom.Medium, true, duration: TimeSpan.FromSeconds(3));

			// Gets the same ability lockdown as the ocean giant.
			this.forestGiant = new Giant(this.planet, GiantType.Forest, true);
			this.forestGiant.Position = this.planet.Surface[40].RelativeCenterIndex;
			this.forestGiant.Abilities[AbilitySlot.SpreadDestroy].IsEnabled = false;
			this.forestGiant.Abilities[AbilitySlot.SubPatchSize].IsEnabled = false;
			this.forestGiant.Abilities[AbilitySlot.SpawnClam].IsEnabled = false;
			this.forestGiant.Abilities[AbilitySlot.EffectImpact].IsEnabled = false;
			this.forestGiant.Abilities[AbilitySlot.RainPower].IsEnabled = false;
			this.forestGiant.Abilities[AbilitySlot.Elevate].IsEnabled = false;
			this.forestGiant.Abilities[AbilitySlot.LightningSpawn].IsEnabled = false;
			this.planet.Giants.Add(this.forestGiant);

			yield return new WaitForSeconds(this.planet, 5);

			Game.ShowLetterBox(false);
			Game.EnableUserInput(true);

			yield return new WaitForSeconds(this.planet, 1);

			this.SetMission(LK.Tut2Mission5Title, LK.Tut2Mission5Text);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			// From here on, missions set up with a trailing false are each followed by a polling
			// loop. Once that loop ends, HasNext is set to true, and only then does the script
			// wait for the mission to complete.
			this.SetMission(LK.Tut2Mission6Title, LK.Tut2Mission6Text, LK.Tut2Mission6Input1, LK.Tut2Mission6Input2, false);
			// SpreadDestroy is unlocked for both giants, because the step below needs a chain of
			// forest patches.
			this.oceanGiant.Abilities[AbilitySlot.SpreadDestroy].IsEnabled = true;
			this.forestGiant.Abilities[AbilitySlot.SpreadDestroy].IsEnabled = true;

			// The same flag is reset and reused as the exit condition for every polling loop in
			// the rest of the script.
			bool needForestTipMet = false;
			int currentForestTiles = 0; // During our loop, how many forest tiles did we see?
			// Neither this value nor currentForestTiles is reset between scans, so once a run of
			// 10 has been seen the condition stays met.
			int maxForestTiles = 0;
			Patch samplePatch = null;
			while (needForestTipMet == false)
			{
				// Determine the width of horizontal forest patch chain.
				foreach (Patch patch in this.planet.Surface)
				{
					// The counter tracks a run of consecutive forest patches in surface order. For
					// example, the types Forest, Forest, Desert, Forest, Forest, Forest give
					// counts 1, 2, 0, 1, 2, 3, so the longest run is 3.
					if (patch.Type != PatchType.Forest)
					{
						currentForestTiles = 0;
						continue;
					}
					if (currentForestTiles == 0)
						samplePatch = patch;
					currentForestTiles++;
					if (currentForestTiles > maxForestTiles)
						maxForestTiles = currentForestTiles;
				}

				// The step passes once some scan has found at least ten forest patches in a row.
				if (maxForestTiles >= 10)
					needForestTipMet = true;

				// The surface is rescanned every two seconds rather than every frame.
				yield return new WaitForSeconds(this.planet, 2);
			}

			this.planet.Mission.HasNext = true;
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			var fadeAsync = Game.Show(
				Localization.L.Get(LK.Tut2Dialogue1),
				true, DialogBoxButtons.OK);
			// Gameplay is paused only after the dialog is shown and is unpaused once the dialog's
			// wait ends. The same pattern is used for most dialogs below.
			Game.Controller.IsGameplayPaused = true;
			yield return fadeAsync.Wait();
			Game.Controller.IsGameplayPaused = false;

			// The forest giant's SubPatchSize ability is unlocked for this mission. It is locked
			// and unlocked again several times later on.
			this.forestGiant.Abilities[AbilitySlot.SubPatchSize].IsEnabled = true;
			this.SetMission(LK.Tut2Mission7Title, LK.Tut2Mission7Text, LK.Tut2Mission7Input1, LK.Tut2Mission7Input2, false);

			needForestTipMet = false;
			while (needForestTipMet == false)
			{
				// Counts forest patches that carry any special asset. One is enough to end the
				// loop.
				int campFreeArea = this.planet.Surface.Count(p => p.SpecialAsset != null && p.Type == PatchType.Forest);

				if (campFreeArea > 0)
				{
					needForestTipMet = true;
					// After the condition is met the script waits half a second, then the loop
					// yields one more frame before it exits.
					yield return new WaitForSeconds(this.planet, .5f);
				}
				yield return null;
			}

			// Keeps trying to spawn a nomad group until at least one civilization exists. A new
			// spawn is only tried while no nomads are alive. If ChooseSettlement returns null, the
			// loop simply polls again on the next frame.
			while (this.planet.Civilizations.Count() == 0)
			{
				if (this.planet.Nomads.Count == 0)
				{
					// The argument is 12 while the planet has no city and 0 once CityCount reaches
					// 1.
					var spawnable = this.ChooseSettlement(this.planet.CityCount >= 1 ? 0 : 12);
					if (spawnable != null)
					{
						// There is a one second pause between finding a settlement spot and
						// spawning the nomads on it.
						yield return new WaitForSeconds(this.planet, 1);
						this.SpawnNomad(spawnable, 0);
					}
				}

				yield return null;
			}

			// civ is the first civilization found, and the rest of the script keeps using this
			// reference.
			var civ = this.planet.Civilizations.First();
			// A zero multiplier modifier with Validation priority is added to each of the three
			// value chains of this civilization: Toxicity, Greed and Apathy.
			civ.Toxicity.Add(new MultiplierValueChainModifier(0, ValueChainModifierPriority.Validation));
			civ.Greed.Add(new MultiplierValueChainModifier(0, ValueChainModifierPriority.Validation));
			civ.Apathy.Add(new MultiplierValueChainModifier(0, ValueChainModifierPriority.Validation));

			camAsync = Game.MoveCamera(civ.Center, SetCameraTargetZoom.CloserWorld, true, duration: TimeSpan.FromSeconds(1));
			yield return camAsync.Wait();

			// Letterbox and input are set to their gameplay state again after the camera has
			// reached the new civilization.
			Game.ShowLetterBox(false);
			Game.EnableUserInput(true);
			yield return new WaitForSeconds(this.planet, 3);

			this.planet.Mission.HasNext = true;
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.planet.Mission = null;
			fadeAsync = Game.Show(
				Localization.L.Get(LK.Tut2Dialogue2),
				true, DialogBoxButtons.OK);
			Game.Controller.IsGameplayPaused = true;
			yield return fadeAsync.Wait();
			Game.Controller.IsGameplayPaused = false;

			this.SetMission(LK.Tut2Mission8Title, LK.Tut2Mission8Text, LK.Tut2Mission8Input1, LK.Tut2Mission8Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission9Title, LK.Tut2Mission9Text, LK.Tut2Mission9Input1, LK.Tut2Mission9Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission10Title, LK.Tut2Mission10Text, LK.Tut2Mission10Input1, LK.Tut2Mission10Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission11Title, LK.Tut2Mission11Text, LK.Tut2Mission11Input1, LK.Tut2Mission11Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission12Title, LK.Tut2Mission12Text, LK.Tut2Mission12Input1, LK.Tut2Mission12Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission13Title, LK.Tut2Mission13Text, LK.Tut2Mission13Input1, LK.Tut2Mission13Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission14Title, LK.Tut2Mission14Text, LK.Tut2Mission14Input1, LK.Tut2Mission14Input2, false);

			needForestTipMet = false;
			while (needForestTipMet == false)
			{
				// This is the same query as the earlier forest asset check, but the threshold is
				// stricter: at least two forest patches must now carry a special asset.
				int sicklyPatches = planet.Surface.Count(p => p.SpecialAsset != null && p.Type == PatchType.Forest);
				if (sicklyPatches > 1)
				{
					needForestTipMet = true;
					yield return new WaitForSeconds(this.planet, .5f);
				}
				yield return null;
			}

			// A further five second wait gives the player time after the condition is met, before
			// the mission can complete.
			yield return new WaitForSeconds(this.planet, 5);

			this.planet.Mission.HasNext = true;
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission15Title, LK.Tut2Mission15Text, LK.Tut2Mission15Input1, LK.Tut2Mission15Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission16Title, LK.Tut2Mission16Text, LK.Tut2Mission16Input1, LK.Tut2Mission16Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			// The target is five above the current whole population. For example, a population of
			// 12.7 gives floor 12 plus 5, which is 17, and the loop below runs until Population
			// reaches at least 17.
			var minPopulation = (int)Math.Floor(civ.Population) + 5;
			// This mission is built by hand instead of through SetMission, because its text is
			// formatted with the computed target and it carries an action hint that opens a
			// dialog.
			this.planet.Mission = new Mission(L.Get(LK.Tut2Mission17Title), L.Get(LK.Tut2Mission17Text, minPopulation),
													false,
													new ActionHint(L.Get(LK.Tut2Mission17Hint), new DialogBoxAction(L.Get(LK.Tut2Mission17HintText),
														true, DialogBoxButtons.OK)));
			while (civ.Population < minPopulation)
			{
				yield return null;
			}

			this.planet.Mission.HasNext = true;
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.planet.Mission = null;
			fadeAsync = Game.Show(
				L.Get(LK.Tut2Challenges1),
				true, DialogBoxButtons.OK);
			Game.Controller.IsGameplayPaused = true;
			yield return fadeAsync.Wait();
			Game.Controller.IsGameplayPaused = false;

			yield return new WaitForSeconds(this.planet, 1);

			// The civilization's Episode is set to 2 before the granary challenge is spawned for
			// it.
			civ.Episode = 2;

			this.civChallengeController.SpawnCivChallenge(civ, "Tut2Granary");
			// The code assumes the granary is the only challenge on the planet at this point,
			// since it simply takes the first entry.
			var wisdoms = this.planet.Challenges.First();

			Game.EnableUserInput(false);
			Game.ShowLetterBox(true);
			// The camera shows the new challenge's patch for 1.8 seconds while input is blocked.
			camAsync = Game.MoveCamera(wisdoms.Patch, SetCameraTargetZoom.CloserWorld, true, duration: TimeSpan.FromSeconds(2));

			yield return new WaitForSeconds(this.planet, 1.8f);

			Game.ShowLetterBox(false);
			Game.EnableUserInput(true);

			fadeAsync = Game.Show(
				Localization.L.Get(LK.TutorialWisdomResurrect),
				true, DialogBoxButtons.OK);
			Game.Controller.IsGameplayPaused = true;
			yield return fadeAsync.Wait();
			Game.Controller.IsGameplayPaused = false;

			// SubPatchSize is locked again until mission 29, where it is needed.
			this.forestGiant.Abilities[AbilitySlot.SubPatchSize].IsEnabled = false;

			this.SetMission(LK.Tut2Mission20Title, LK.Tut2Mission20Text, LK.Tut2Mission20Input1, LK.Tut2Mission20Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission21Title, LK.Tut2Mission21Text, LK.Tut2Mission21Input1, LK.Tut2Mission21Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission22Title, LK.Tut2Mission22Text, LK.Tut2Mission22Input1, LK.Tut2Mission22Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission23Title, LK.Tut2Mission23Text, LK.Tut2Mission23Input1, LK.Tut2Mission23Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission24Title, LK.Tut2Mission24Text, LK.Tut2Mission24Input1, LK.Tut2Mission24Input2, false);
			// EffectImpact is unlocked on the ocean giant only, and the camera moves to that
			// giant's patch.
			this.oceanGiant.Abilities[AbilitySlot.EffectImpact].IsEnabled = true;

			camAsync = Game.MoveCamera(this.oceanGiant.Patch, SetCameraTargetZoom.CloserWorld, true, TimeSpan.FromSeconds(3));

			needForestTipMet = false;
			while (needForestTipMet == false)
			{
				foreach (Patch p in planet.Surface)
				{
					// The step ends once any patch holds a special asset whose definition is named
					// "Chicken". HasSpecialAsset is checked first so that SpecialAsset is not read
					// when it is empty.
					if (p.HasSpecialAsset && p.SpecialAsset.Definition.Name == "Chicken")
						needForestTipMet = true;
				}
				yield return null;
			}

			this.planet.Mission.HasNext = true;
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission25Title, LK.Tut2Mission25Text, LK.Tut2Mission25Input1, LK.Tut2Mission25Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission26Title, LK.Tut2Mission26Text, LK.Tut2Mission26Input1, LK.Tut2Mission26Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission27Title, LK.Tut2Mission27Text, LK.Tut2Mission27Input1, LK.Tut2Mission27Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission28Title, LK.Tut2Mission28Text, LK.Tut2Mission28Input1, LK.Tut2Mission28Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission29Title, LK.Tut2Mission29Text, LK.Tut2Mission29Input1, LK.Tut2Mission29Input2, false);
			this.forestGiant.Abilities[AbilitySlot.SubPatchSize].IsEnabled = true;

			// Polled every frame until the granary challenge is completed. If it is Dead instead,
			// a dialog is shown with gameplay paused and the game is restarted.
			while (wisdoms.State != CivChallengeState.Completed)
			{
				if (wisdoms.State == CivChallengeState.Dead)
				{
					fadeAsync = Game.Show(
						Localization.L.Get(LK.Tut2Dialogue6),
						true, DialogBoxButtons.OK);
					Game.Controller.IsGameplayPaused = true;
					yield return fadeAsync.Wait();
					Game.Controller.IsGameplayPaused = false;
					Game.Restart();
				}
				yield return null;
			}

			this.planet.Mission.HasNext = true;
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.planet.Mission = null;
			Game.EnableUserInput(false);
			Game.ShowLetterBox(true);

			// The camera first shows the completed challenge, then returns to the civilization's
			// center before the wisdom dialog.
			camAsync = Game.MoveCamera(wisdoms.Patch, SetCameraTargetZoom.CloserWorld, true, duration: TimeSpan.FromSeconds(2));
			yield return new WaitForSeconds(this.planet, 3.5f);
			camAsync = Game.MoveCamera(civ.Center, SetCameraTargetZoom.CloserWorld, true, duration: TimeSpan.FromSeconds(2));
			yield return camAsync.Wait();
			yield return new WaitForSeconds(this.planet, 2);
			fadeAsync = Game.Show(
				Localization.L.Get(LK.TutorialDialogueWisdom1),
				true, DialogBoxButtons.OK);
			Game.Controller.IsGameplayPaused = true;
			yield return fadeAsync.Wait();
			// These abilities are locked while gameplay is still paused by the dialog, so none of
			// them can be used during the rock giant cutscene.
			this.oceanGiant.Abilities[AbilitySlot.SpreadDestroy].IsEnabled = false;
			this.forestGiant.Abilities[AbilitySlot.SpreadDestroy].IsEnabled = false;
			this.oceanGiant.Abilities[AbilitySlot.EffectImpact].IsEnabled = false;
			this.forestGiant.Abilities[AbilitySlot.SubPatchSize].IsEnabled = false;
			Game.Controller.IsGameplayPaused = false;
			// The camera aims at the patch five indices before the ocean giant's patch, next to
			// where the rock giant will appear.
			camAsync = Game.MoveCamera(planet.Surface[this.oceanGiant.Patch.Index - 5], SetCameraTargetZoom.Medium, true, duration: TimeSpan.FromSeconds(3));
			yield return new WaitForSeconds(this.planet, 3);

			// Spawn a rock giant.
			this.rockGiant = new Giant(this.planet, GiantType.Rock, true);
			// The rock giant is positioned 0.05 behind the ocean giant. Its SpawnClam ability is
			// left as it is, unlike on the other two giants.
			this.rockGiant.Position = this.oceanGiant.Position - .05f;
			this.rockGiant.Abilities[AbilitySlot.SpreadDestroy].IsEnabled = false; // Disable these abilities because we don't want the player to be able to spread across the whole map.
			this.rockGiant.Abilities[AbilitySlot.SubPatchSize].IsEnabled = false;
			this.rockGiant.Abilities[AbilitySlot.EffectImpact].IsEnabled = false;
			this.rockGiant.Abilities[AbilitySlot.RainPower].IsEnabled = false;
			this.rockGiant.Abilities[AbilitySlot.Elevate].IsEnabled = false;
			this.rockGiant.Abilities[AbilitySlot.LightningSpawn].IsEnabled = false;
			this.planet.Giants.Add(this.rockGiant);
			yield return new WaitForSeconds(this.planet, 6);

			Game.EnableUserInput(true);
			Game.ShowLetterBox(false);
			this.SetMission(LK.Tut2Mission30Title, LK.Tut2Mission30Text);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission31Title, LK.Tut2Mission31Text, LK.Tut2Mission31Input1, LK.Tut2Mission31Input2, false);

			// Wait for the ambassador of the rock giant.
			needForestTipMet = false;
			// Each frame this checks whether an ambassador went to the forest or ocean giant. If
			// one did, the ambassadors of all three giants are cleared, a new ambassador is put
			// back, and a hint is shown. The step ends only when the rock giant has an ambassador.
			while (needForestTipMet == false)
			{
				if (forestGiant.Ambassadors.Any() || oceanGiant.Ambassadors.Any())
				{
					forestGiant.Ambassadors.Clear();
					rockGiant.Ambassadors.Clear();
					oceanGiant.Ambassadors.Clear();
					// The replacement ambassador uses the "Beginning Ambassador" definition and is
					// bound to the civilization's first city center. It is added to the planet's
					// pool so the player can assign it again.
					var ambassador = new Ambassador(ModelSettings.Instance.AmbassadorDefinitions["Beginning Ambassador"], civ.CityCenter.First());
					this.planet.Ambassadors.Add(ambassador);

					// Unlike the other dialogs, gameplay is not paused while this one is open.
					fadeAsync = Game.Show(
						Localization.L.Get(LK.Tut2Dialogue7),
						true, DialogBoxButtons.OK);
					yield return fadeAsync.Wait();
				}

				// The rock giant receives SpreadDestroy and Elevate only after it has been given
				// an ambassador.
				if (rockGiant.Ambassadors.Any())
				{
					needForestTipMet = true;
					rockGiant.Abilities[AbilitySlot.SpreadDestroy].IsEnabled = true;
					rockGiant.Abilities[AbilitySlot.Elevate].IsEnabled = true;
				}

				yield return null;
			}

			this.planet.Mission.HasNext = true;
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.planet.Mission = null;
			this.SetMission(LK.Tut2Mission32Title, LK.Tut2Mission32Text);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission33Title, LK.Tut2Mission33Text, LK.Tut2Mission33Input1, LK.Tut2Mission33Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission34Title, LK.Tut2Mission34Text, LK.Tut2Mission34Input1, LK.Tut2Mission34Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission35Title, LK.Tut2Mission35Text, LK.Tut2Mission35Input1, LK.Tut2Mission35Input2, false);

			needForestTipMet = false;
			while (needForestTipMet == false)
			{
				foreach (Patch p in this.planet.Surface)
				{
					// Besides being an "Agate" asset, the patch must also be owned by the first
					// civilization.
					if (p.HasSpecialAsset && p.SpecialAsset.Definition.Name == "Agate" && p.Owner == civ)
					{
						needForestTipMet = true;
					}
				}
				yield return null;
			}

			this.planet.Mission.HasNext = true;
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission36Title, LK.Tut2Mission36Text);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.planet.Mission = null;
			this.SetMission(LK.Tut2Mission37Title, LK.Tut2Mission37Text);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission38Title, LK.Tut2Mission38Text, LK.Tut2Mission38Input1, LK.Tut2Mission38Input2, false);
			// Everything except the rock giant's abilities is locked, so the desert in this step
			// has to come from the rock giant.
			this.oceanGiant.Abilities[AbilitySlot.SpreadDestroy].IsEnabled = false;
			this.forestGiant.Abilities[AbilitySlot.SpreadDestroy].IsEnabled = false;
			this.oceanGiant.Abilities[AbilitySlot.EffectImpact].IsEnabled = false;
			this.forestGiant.Abilities[AbilitySlot.SubPatchSize].IsEnabled = false;

			needForestTipMet = false;
			// This scan works like the forest scan above, with its own counters starting at zero,
			// and it needs a run of ten desert patches.
			int currentDesertTiles = 0; // During our loop, how many desert tiles did we see?
			int maxDesertTiles = 0; // How wide the desert is.
			Patch sampleTile = null;
			while (needForestTipMet == false)
			{
				// Determine the width of horizontal desert patch chain.
				foreach (Patch patch in this.planet.Surface)
				{
					if (patch.Type != PatchType.Desert)
					{
						currentDesertTiles = 0;
						continue;
					}
					if (currentDesertTiles == 0)
						sampleTile = patch;
					currentDesertTiles++;
					if (currentDesertTiles > maxDesertTiles)
						maxDesertTiles = currentDesertTiles;
				}

				if (maxDesertTiles >= 10)
					needForestTipMet = true;

				yield return new WaitForSeconds(this.planet, 2);
			}

			this.planet.Mission.HasNext = true;
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			// Once the desert exists, ocean EffectImpact and forest SubPatchSize are unlocked
			// again for the next mission.
			this.oceanGiant.Abilities[AbilitySlot.EffectImpact].IsEnabled = true;
			this.forestGiant.Abilities[AbilitySlot.SubPatchSize].IsEnabled = true;
			this.SetMission(LK.Tut2Mission39Title, LK.Tut2Mission39Text, LK.Tut2Mission39Input1, LK.Tut2Mission39Input2, false);

			needForestTipMet = false;
			while (needForestTipMet == false)
			{
				// Passes once a desert patch carries a Flora special asset.
				int desertForests = planet.Surface.Count(p => p.SpecialAsset != null && p.SpecialAsset.AssetType == NatureAssetType.Flora && p.Type == PatchType.Desert);
				if (desertForests > 0)
				{
					needForestTipMet = true;
					yield return new WaitForSeconds(this.planet, .5f);
				}
				yield return null;
			}

			// This mirrors the first nomad loop, but it waits for a second civilization and uses
			// ChooseDesertSettlement with a three second pause before each spawn.
			while (this.planet.Civilizations.Count < 2)
			{
				if (this.planet.Nomads.Count == 0)
				{
					var spawnable = this.ChooseDesertSettlement(this.planet.CityCount >= 1 ? 0 : 12);
					if (spawnable != null)
					{
						yield return new WaitForSeconds(this.planet, 3);
						this.SpawnNomad(spawnable, 0);
					}
				}

				yield return null;
			}

			// First throws if no civilization has the desert type, so this line depends on the
			// loop above having founded one.
			var desertCiv = this.planet.Civilizations.Where(c => c.CivilizationType == PatchType.Desert).First();
			desertCiv.Toxicity.Add(new MultiplierValueChainModifier(0, ValueChainModifierPriority.Validation));
			desertCiv.Greed.Add(new MultiplierValueChainModifier(0, ValueChainModifierPriority.Validation));
			desertCiv.Apathy.Add(new MultiplierValueChainModifier(0, ValueChainModifierPriority.Validation));

			camAsync = Game.MoveCamera(desertCiv.Center, SetCameraTargetZoom.CloserWorld, true, duration: TimeSpan.FromSeconds(1));
			yield return camAsync.Wait();

			Game.ShowLetterBox(false);
			Game.EnableUserInput(true);
			yield return new WaitForSeconds(this.planet, 3);

			this.planet.Mission.HasNext = true;
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.planet.Mission = null;
			fadeAsync = Game.Show(
				Localization.L.Get(LK.Tut2Dialogue8),
				true, DialogBoxButtons.OK);
			Game.Controller.IsGameplayPaused = true;
			yield return fadeAsync.Wait();
			Game.Controller.IsGameplayPaused = false;

			yield return new WaitForSeconds(this.planet, 4);

			this.civChallengeController.SpawnCivChallenge(desertCiv, "Tut2Shrine");
			// The shrine is found as the challenge whose patch is owned by the desert
			// civilization, which keeps it apart from the granary.
			var shrine = this.planet.Challenges.Where(c => c.Patch.Owner == desertCiv).First();

			Game.EnableUserInput(false);
			Game.ShowLetterBox(true);
			// A one second move to a far zoom. The third argument is false here, where most other
			// moves pass true.
			camAsync = Game.MoveCamera(shrine.Patch, SetCameraTargetZoom.Far, false, duration: TimeSpan.FromSeconds(1));
			yield return new WaitForSeconds(this.planet, 1.8f);

			Game.ShowLetterBox(false);
			Game.EnableUserInput(true);
			this.SetMission(LK.Tut2Mission40Title, LK.Tut2Mission40Text, LK.Tut2Mission40Input1, LK.Tut2Mission40Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			fadeAsync = Game.Show(
				Localization.L.Get(LK.Tut2Dialogue9),
				true, DialogBoxButtons.OK);
			Game.Controller.IsGameplayPaused = true;
			yield return fadeAsync.Wait();
			Game.Controller.IsGameplayPaused = false;

			this.SetMission(LK.Tut2Mission41Title, LK.Tut2Mission41Text);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission42Title, LK.Tut2Mission42Text);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission43Title, LK.Tut2Mission43Text, LK.Tut2Mission43Input1, LK.Tut2Mission43Input2, false);

			needForestTipMet = false;
			while (needForestTipMet == false)
			{
				int desertAgates = planet.Surface.Count(p => p.SpecialAsset != null && p.SpecialAsset.AssetType == NatureAssetType.Mines && p.Type == PatchType.Desert);
				if (desertAgates > 0)
				{
					needForestTipMet = true;
					yield return new WaitForSeconds(this.planet, .5f);
				}
				yield return null;
			}

			this.planet.Mission.HasNext = true;
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission44Title, LK.Tut2Mission44Text, LK.Tut2Mission44Input1, LK.Tut2Mission44Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission45Title, LK.Tut2Mission45Text, LK.Tut2Mission45Input1, LK.Tut2Mission45Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission46Title, LK.Tut2Mission46Text, LK.Tut2Mission45Input1, LK.Tut2Mission45Input2, false);

			// The desert civilization's wealth is checked once per second until it reaches 5.
			while (desertCiv.Wealth < 5f)
			{
				yield return new WaitForSeconds(this.planet, 1);
			}

			this.planet.Mission.HasNext = true;
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission47Title, LK.Tut2Mission47Text, LK.Tut2Mission47Input1, LK.Tut2Mission47Input2);
			yield return this.planet.Mission.WaitForTotalCompletion(false);

			this.SetMission(LK.Tut2Mission48Title, LK.Tut2Mission48Text, LK.Tut2Mission48Input1, LK.Tut2Mission48Input2, false);

			// This works like the granary check: a Dead shrine shows the same dialog and restarts
			// the game.
			while (shrine.State != CivChallengeState.Completed)
			{
				if (shrine.State == CivChallengeState.Dead)
				{
					fadeAsync = Game.Show(
						Localization.L.Get(LK.Tut2Dialogue6),
						true, DialogBoxButtons.OK);
					Game.Controller.IsGameplayPaused = true;
					yield return fadeAsync.Wait();
					Game.Controller.IsGameplayPaused = false;
					Game.Restart();
				}
				yield return null;
			}

			// The cutscene waits for the camera to reach the shrine, then holds for two seconds
			// before input comes back.
			this.planet.Mission = null;
			Game.EnableUserInput(false);
			Game.ShowLetterBox(true);
			camAsync = Game.MoveCamera(shrine.Patch, SetCameraTargetZoom.CloserWorld, false, duration: TimeSpan.FromSeconds(1));
			yield return camAsync.Wait();

			yield return new WaitForSeconds(this.planet, 2);

			Game.ShowLetterBox(false);
			Game.EnableUserInput(true);
			fadeAsync = Game.Show(
				Localization.L.Get(LK.Tut2Dialogue10),
				true, DialogBoxButtons.OK);
			Game.Controller.IsGameplayPaused = true;
			yield return fadeAsync.Wait();
			Game.Controller.IsGameplayPaused = false;

			// Two dialogs are shown one after another, and each has its own pause and unpause.
			fadeAsync = Game.Show(
				Localization.L.Get(LK.Tut2Dialogue11),
				true, DialogBoxButtons.OK);
			Game.Controller.IsGameplayPaused = true;
			yield return fadeAsync.Wait();
			Game.Controller.IsGameplayPaused = false;

			// Setting this flag is the script's last step, and nothing else happens after it.
			this.TutorialFinished = true;
		}
	}
}
