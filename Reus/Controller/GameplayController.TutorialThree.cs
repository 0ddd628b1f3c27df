/*
 * Runs the third tutorial as one coroutine on the gameplay controller. It is a fixed script that
 * shows missions and dialogs, spawns the ocean, swamp, forest and rock giants, and unlocks their
 * ability slots step by step. Progress waits either for the current mission's total completion or
 * for a poll of the planet surface, each frame or every few seconds, to find a tile run or a named
 * special asset. Cutscenes share one order: input off and letterbox on, camera move, timed wait,
 * then letterbox off and input on. Two civilization challenges must reach Done, and the script
 * ends by setting TutorialFinished once the second civilization's HP reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.Actions;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Challenges;
using Reus.Settings.Model;
using Reus.Model.Giants;
using QuaviBex.Extensions;

namespace Reus.Controller
{
    public partial class GameplayController : StepController
    {
        /// <summary>
        /// Iterator that the caller steps, one yielded value at a time. A yielded null resumes on
        /// the next step. WaitForSeconds, a mission's WaitForTotalCompletion, a dialog's Wait and a
        /// camera move's Wait hold the script until their own condition is met. Locals such as
        /// firstCiv, secondCiv, the challenges and the sequence counters live across yields, so
        /// each stage can read what an earlier stage found. The giant fields are assigned here and
        /// reused in later stages.
        /// </summary>
        private System.Collections.IEnumerator TutorialThree()
        {
            // Stays null until the civilization loop below sees at least one civilization on the
            // planet. Later stages dereference it without a null check.
            Civilization firstCiv = null;

            // The prosperity trigger is added to the planet before any mission is set, so it is in
            // place for the whole script.
            planet.AddProsperityTrigger(60f);
            // AllowBeggars is reached through the type name, so it is static and applies to every
            // Civilization, not only the ones this tutorial creates.
            Civilization.AllowBeggars = false;

            Civilization.AllowBeggars = false;

            // Explain resources

            SetMission(LK.TutorialMissionGatherResourcesName, LK.TutorialMissionGatherResourcesDescription,
                LK.TutorialMissionGatherResourcesHint1, LK.TutorialMissionGatherResourcesHint2, true);

            // Each SetMission call is relied on to assign planet.Mission, because the next line
            // dereferences it at once. A mission whose last argument is true is awaited directly,
            // while one set with false is held open by a polling loop further down.
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.TutorialMissionSortResourcesName, LK.TutorialMissionSortResourcesDescription, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.TutorialMissionNameSomeoneName, LK.TutorialMissionNameSomeoneDescription, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            // Intro Giants

            SetMission(LK.TutorialMissionNameSomeoneName, LK.TutorialMissionNameSomeoneDescription, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            // Movement input is turned off and the letterbox shown before the camera starts, so
            // the player cannot move during the giant reveal. Both are restored at the end of the
            // cutscene.
            Game.EnableUserInput(false, GameplayActionBit.Move);
            Game.ShowLetterBox(true, giantAbilityDisabled: GameplayActionBit.Move);

            // Clearing the mission keeps no mission panel active while the cutscene runs. The next
            // SetMission replaces it.
            planet.Mission = null;

            // The camera move is given 3 seconds, and the wait that follows is also 3 seconds, so
            // the giant spawns once the camera has settled on patch 50.
            var cameraMove = Game.MoveCamera(planet.Surface[50], SetCameraTargetZoom.Medium, true, TimeSpan.FromSeconds(3));
            yield return new WaitForSeconds(planet, 3f);

            // The ocean giant is placed at the centre of the same patch the camera just moved to.
            // Its V, D and R slots are disabled, so only its Q slot keeps its default state for
            // now.
            this.oceanGiant = new Giant(planet, GiantType.Ocean, true);
            this.oceanGiant.Position = planet.Surface[50].RelativeCenterIndex;
            this.oceanGiant.Abilities[AbilitySlot.V].IsEnabled = false;
            this.oceanGiant.Abilities[AbilitySlot.D].IsEnabled = false;
            this.oceanGiant.Abilities[AbilitySlot.R].IsEnabled = false;
            planet.Giants.Add(this.oceanGiant);

            yield return new WaitForSeconds(planet, 3f);
            // A second camera pan goes to patch 40, where the swamp giant appears after another
            // 3-second wait. The surface is indexed by position, so both indices must exist on the
            // planet.
            cameraMove = Game.MoveCamera(planet.Surface[40], SetCameraTargetZoom.Medium, true, TimeSpan.FromSeconds(3));

            yield return new WaitForSeconds(planet, 3f);

            this.swampGiant = new Giant(planet, GiantType.Swamp, true);
            this.swampGiant.Position = planet.Surface[40].RelativeCenterIndex;
            this.swampGiant.Abilities[AbilitySlot.V].IsEnabled = false;
            this.swampGiant.Abilities[AbilitySlot.D].IsEnabled = false;
            this.swampGiant.Abilities[AbilitySlot.R].IsEnabled = false;
            planet.Giants.Add(this.swampGiant);

            yield return new WaitForSeconds(planet, 4f);
            // The letterbox is hidden before input is re-enabled, and the 1-second wait after it
            // gives the player a moment of control before the next mission appears.
            Game.ShowLetterBox(false, giantAbilityDisabled: GameplayActionBit.Move);
            Game.EnableUserInput(true, GameplayActionBit.Move);
            yield return new WaitForSeconds(planet, 1f);

            SetMission(LK.TutorialMissionControlGiantsName, LK.TutorialMissionControlGiantsDescription, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.TutorialMissionSwapGiantsName, LK.TutorialMissionSwapGiantsDescription, LK.TutorialMissionSwapGiantsHint1,
                LK.TutorialMissionSwapGiantsHint2, false);

            // The scan below looks for a run of consecutive Ocean patches in planet.Surface order.
            // The run start is recorded whenever a new run begins.
            bool isOceanSetup = false;
            // longestOceanSequence is never reset between passes, so it keeps the highest run seen
            // since the loop began.
            int longestOceanSequence = 0;
            int currentOceanSequence = 0;
            Patch oceanSequenceStart = null;

            while (true)
            {
                // A run grows by one for each Ocean patch and drops to 0 at any other type. For
                // example, Ocean, Ocean, Grass, Ocean gives runs of 2 and then 1, so the longest
                // is 2.
                foreach (Patch patch in planet.Surface)
                {
                    if (patch.Type != PatchType.Ocean)
                    {
                        currentOceanSequence = 0;
                        continue;
                    }

                    if (currentOceanSequence == 0)
                        oceanSequenceStart = patch;

                    currentOceanSequence++;

                    if (currentOceanSequence > longestOceanSequence)
                        longestOceanSequence = currentOceanSequence;
                }

                // At least 13 consecutive Ocean patches complete the setup. Fewer keep the loop
                // polling.
                if (longestOceanSequence >= 13)
                    isOceanSetup = true;

                // The wait comes before the break check, so even after the run is found the script
                // pauses one more second, and the surface is rescanned once per second rather than
                // every frame.
                yield return new WaitForSeconds(planet, 1f);

                if (isOceanSetup)
                    break;
            }

            // Built directly instead of through SetMission so that the description can be the swap
            // description followed at once by the wiki hint text. The hint opens a dialog with a
            // Continue button. Because the previous mission object is replaced, the completion
            // wait below applies to this new one.
            planet.Mission = new Model.Missions.Mission(
                L.Get(LK.TutorialMissionSwapGiantsName),
                String.Format("{0}{1}", L.Get(LK.TutorialMissionSwapGiantsDescription), L.Get(LK.TutorialSwapHintWiki)),
                true,
                new ActionHint(L.Get(LK.TutorialMissionSwapGiantsHint1), new DialogBoxAction(L.Get(LK.TutorialMissionSwapGiantsHint2), true, DialogBoxButtons.Continue)));
           
            yield return planet.Mission.WaitForTotalCompletion();

            // Gameplay is paused only while the dialog is open. The flag is cleared once
            // dialog.Wait finishes, and every later dialog in this script repeats the same three
            // steps.
            var dialog = Game.Show(L.Get(LK.TutorialBeachDialog), true, DialogBoxButtons.Continue);
            Game.Controller.IsGameplayPaused = true;
            yield return dialog.Wait();
            Game.Controller.IsGameplayPaused = false;

            // The swamp giant's D slot is unlocked just before the beach mission, which the loop
            // below checks by looking for an ocean patch holding a special asset.
            this.swampGiant.Abilities[AbilitySlot.D].IsEnabled = true;
            SetMission(LK.TutorialMissionBeachName, LK.TutorialMissionBeachDescription, LK.TutorialMissionBeachHint1,
                LK.TutorialMissionBeachHint2, false);

            int oceanSuperSequence;
            while (true)
            {
                // Counts every Ocean patch that has a non-null SpecialAsset. Any count above zero
                // ends the loop, and with a count of zero the loop rechecks on the next step.
                oceanSuperSequence = planet.Surface.Count(p => p.SpecialAsset != null && p.Type == PatchType.Ocean);
            
                if (oceanSuperSequence > 0)
                    break;

                yield return null;
            }

            // The mission is cleared, then the script waits 2 seconds plus one extra step before
            // the civilization stage begins.
            planet.Mission = null;
            yield return new WaitForSeconds(planet, 2f);
            yield return null;

            // Intro civ1

            while (planet.Civilizations.Count() == 0)
            {
                if (planet.Nomads.Count == 0)
                {
                    // The argument is 12f while the planet has no city and 0f once it has one or
                    // more. If ChooseSettlement returns null, nothing spawns and the loop tries
                    // again on the next step.
                    Patch settlementA = ChooseSettlement(planet.CityCount >= 1 ? 0f : 12f);
                    if (settlementA != null)
                    {
                        // The 1-second wait comes before the spawn, so the chosen patch is picked
                        // a second before the nomad appears there.
                        yield return new WaitForSeconds(planet, 1f);
                        SpawnNomad(settlementA, 0f);
                    }
                }

                yield return null;
            }

            // First is safe here only because the loop above exits only once the planet has at
            // least one civilization.
            firstCiv = planet.Civilizations.First();
            // A multiplier modifier with factor 0f at Validation priority is added to the first
            // civilization's Toxicity, Greed and Apathy chains. The second civilization later gets
            // no such modifier.
            firstCiv.Toxicity.Add(new MultiplierValueChainModifier(0f, ValueChainModifierPriority.Validation));
            firstCiv.Greed.Add(new MultiplierValueChainModifier(0f, ValueChainModifierPriority.Validation));
            firstCiv.Apathy.Add(new MultiplierValueChainModifier(0f, ValueChainModifierPriority.Validation));

            // Unlike the timed pans elsewhere, this one is awaited through the camera move itself,
            // so the dialog opens only after the close-up finishes.
            cameraMove = Game.MoveCamera(firstCiv.Center, SetCameraTargetZoom.CloseUp, true, TimeSpan.FromSeconds(1));
            yield return cameraMove.Wait();

            Game.ShowLetterBox(false, giantAbilityDisabled: GameplayActionBit.Move);
            Game.EnableUserInput(true, GameplayActionBit.Move);

            dialog = Game.Show(L.Get(LK.TutorialDialogFirstCivilization), true, DialogBoxButtons.Continue);
            Game.Controller.IsGameplayPaused = true;
            yield return dialog.Wait();
            Game.Controller.IsGameplayPaused = false;

            SetMission(LK.T2_MISSION_ACTIVATE_ABILITIES_NAME, LK.T2_MISSION_ACTIVATE_ABILITIES_DESCRIPTION, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.T2_DIALOG_ACTIVATE_ABILITIES_NAME, LK.T2_DIALOG_ACTIVATE_ABILITIES_DESCRIPTION, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            // The camera pans to the ocean giant's patch as its R slot is unlocked, and the
            // habitat missions that follow rely on that ability.
            cameraMove = Game.MoveCamera(oceanGiant.Patch, SetCameraTargetZoom.Medium, true, TimeSpan.FromSeconds(3));
            oceanGiant.Abilities[AbilitySlot.R].IsEnabled = true;

            SetMission(LK.T2_MISSION_ACTIVATE_HABITATS_NAME, LK.T2_MISSION_ACTIVATE_HABITATS_DESCRIPTION, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.T2_DIALOG_ACTIVATE_HABITATS_NAME, LK.T2_DIALOG_ACTIVATE_HABITATS_DESCRIPTION, LK.T2_HINT_ACTIVATE_HABITATS_1, LK.T2_HINT_ACTIVATE_HABITATS_2, false);

            // Polls every 2 seconds for any patch whose special asset has at least one aspect. A
            // patch with an asset but no aspects does not count.
            while (true)
            {
                bool hasSpecialAsset = false;

                foreach (Patch patch in planet.Surface)
                {
                    if (patch.HasSpecialAsset && patch.SpecialAsset.Aspects.Count > 0)
                        hasSpecialAsset = true;
                }
                yield return new WaitForSeconds(planet, 2f);

                if (hasSpecialAsset)
                    break;
            }

            // Flipping HasNext to true only after the condition is met keeps this mission open
            // while the loop polls. The wait that follows then ends it.
            planet.Mission.HasNext = true;
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.T2_MISSION_GET_HABITATS_NAME, LK.T2_MISSION_GET_HABITATS_DESCRIPTION, LK.T2_HINT_GET_HABITATS_1, LK.T2_HINT_GET_HABITATS_2, true);
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.T2_MISSION_ASPECTS_NAME, LK.T2_MISSION_ASPECTS_DESCRIPTION, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.T2_MISSION_TOMATO_NAME, LK.T2_MISSION_TOMATO_DESCRIPTION, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.T2_DIALOG_GROWING_TILES_NAME, LK.T2_DIALOG_GROWING_TILES_DESCRIPTION, LK.T2_HINT_GROWING_1, LK.T2_HINT_GROWING_2, false);

            // Same pattern as above, but it polls every step and matches the special asset by its
            // definition name, Tomato.
            while (true)
            {
                bool hasSpecialAsset = false;

                foreach (Patch patch in planet.Surface)
                {
                    if (patch.HasSpecialAsset && patch.SpecialAsset.Definition.Name == "Tomato")
                        hasSpecialAsset = true;
                }

                yield return null;
                
                if (hasSpecialAsset)
                    break;
            }

            planet.Mission.HasNext = true;
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.T2_MISSION_SYMBIOSIS_NAME, LK.T2_MISSION_SYMBIOSIS_DESCRIPTION, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.T2_MISSION_CIVILIZATION_NEEDS_NAME, LK.T2_MISSION_CIVILIZATION_NEEDS_DESCRIPTION, LK.T2_HINT_CIVILIZATION_NEEDS_1, LK.T2_HINT_CIVILIZATION_NEEDS_2, true);
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.T2_MISSION_PROJECTS_NAME, LK.T2_MISSION_PROJECTS_DESCRIPTION, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            planet.Mission = null;
            yield return new WaitForSeconds(planet, 2f);

            // Episode is set on the first civilization before its challenge is spawned, and the
            // challenge is spawned under the description name Tut3School.
            firstCiv.Episode = 4;
            civChallengeController.SpawnCivChallenge(firstCiv, "Tut3School");

            // Takes whichever challenge the planet lists first, and First throws if the list is
            // empty. The second challenge, by contrast, is looked up by name.
            CivChallenge challenge1 = planet.Challenges.First();

            Game.EnableUserInput(false, GameplayActionBit.Move);
            Game.ShowLetterBox(true, giantAbilityDisabled: GameplayActionBit.Move);

            // The pan is given 2 seconds and the wait is 2.8, so the camera has settled before the
            // letterbox lifts.
            cameraMove = Game.MoveCamera(challenge1.Patch, SetCameraTargetZoom.Close, true, TimeSpan.FromSeconds(2));
            yield return new WaitForSeconds(planet, 2.8f);

            Game.ShowLetterBox(false, giantAbilityDisabled: GameplayActionBit.Move);
            Game.EnableUserInput(true, GameplayActionBit.Move);

            dialog = Game.Show(L.Get(LK.T2_DIALOG_PROJECT_INTRO), true, DialogBoxButtons.Continue);
            Game.Controller.IsGameplayPaused = true;
            yield return dialog.Wait();
            Game.Controller.IsGameplayPaused = false;

            SetMission(LK.TutorialMissionChallenge1Name, LK.TutorialMissionChallenge1Description, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.TutorialChallenge1HintTitle, LK.TutorialChallenge1Hint, LK.TutorialChallenge1Hint1, LK.TutorialChallenge1Hint2, true);
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.TutorialMissionChallenge1ProgressName, LK.TutorialMissionChallenge1ProgressDescription, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.TutorialMissionChallenge1CompleteName, LK.TutorialMissionChallenge1CompleteDescription,
                LK.TutorialMissionChallenge1CompleteHint1, LK.TutorialMissionChallenge1CompleteHint2, false);

            // Before the challenge can be completed, the ocean giant gets D and R but not V, and
            // the swamp giant keeps D but loses R.
            this.oceanGiant.Abilities[AbilitySlot.V].IsEnabled = false;
            this.oceanGiant.Abilities[AbilitySlot.D].IsEnabled = true;
            this.oceanGiant.Abilities[AbilitySlot.R].IsEnabled = true;
            this.swampGiant.Abilities[AbilitySlot.D].IsEnabled = true;
            this.swampGiant.Abilities[AbilitySlot.R].IsEnabled = false;

            // Loops until the challenge is Done. On Failed it shows the restart dialog with
            // gameplay paused and then calls Game.Restart, and the loop keeps stepping after that
            // call.
            while (challenge1.State != CivChallengeState.Done)
            {
                if (challenge1.State == CivChallengeState.Failed)
                {
                    dialog = Game.Show(L.Get(LK.TutorialDialogProjectFailedRestart), true, DialogBoxButtons.Continue);
                    Game.Controller.IsGameplayPaused = true;
                    yield return dialog.Wait();
                    Game.Controller.IsGameplayPaused = false;
                    Game.Restart();
                }

                yield return null;
            }

            // After success the mission is cleared and a cutscene pans to the challenge patch and
            // then back to the first civilization's centre. The two waits, 3.5 and 2.8 seconds,
            // are longer than the 2-second pans.
            planet.Mission = null;
            Game.EnableUserInput(false, GameplayActionBit.Move);
            Game.ShowLetterBox(true, giantAbilityDisabled: GameplayActionBit.Move);
            cameraMove = Game.MoveCamera(challenge1.Patch, SetCameraTargetZoom.Close, true, TimeSpan.FromSeconds(2));

            yield return new WaitForSeconds(planet, 3.5f);

            cameraMove = Game.MoveCamera(firstCiv.Center, SetCameraTargetZoom.Close, true, TimeSpan.FromSeconds(2));
            yield return new WaitForSeconds(planet, 2.8f);

            Game.ShowLetterBox(false, giantAbilityDisabled: GameplayActionBit.Move);
            Game.EnableUserInput(true, GameplayActionBit.Move);

            dialog = Game.Show("", true, DialogBoxButtons.Continue);
            Game.Controller.IsGameplayPaused = true;
            yield return dialog.Wait();
            Game.Controller.IsGameplayPaused = false;

            // Donors & Recipients pt 1

            SetMission(LK.TutorialMissionAmbassadorsName, LK.TutorialMissionAmbassadorsDescription, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            // Set with hasNext false so that the ambassador loop below holds it open. HasNext is
            // turned on once an ambassador exists.
            SetMission(LK.TutorialMissionGetAmbassadorName, LK.TutorialMissionGetAmbassadorDescription, hasNext: false);

            bool hasAmbassador = false;
            // Checks every step whether any giant on the planet holds at least one ambassador. The
            // 2.8-second wait after the loop delays the mission's completion.
            while (!hasAmbassador)
            {
                if (planet.Giants.Any(g => g.Ambassadors.Count > 0))
                    hasAmbassador = true;

                yield return null;
            }
            yield return new WaitForSeconds(planet, 2.8f);

            planet.Mission.HasNext = true;
            yield return planet.Mission.WaitForTotalCompletion();

            dialog = Game.Show(L.Get(LK.TutorialDialogAmbassadorGained), true, DialogBoxButtons.Continue);
            Game.Controller.IsGameplayPaused = true;
            yield return dialog.Wait();
            Game.Controller.IsGameplayPaused = false;

            SetMission(LK.TutorialMissionDonorsName, LK.TutorialMissionDonorsDescription, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.TutorialMissionRecipientsName, LK.TutorialMissionRecipientsDescription, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.TutorialMissionDonorsRecipientsName, LK.TutorialMissionDonorsRecipientsDescription,
                LK.TutorialMissionDonorsRecipientsHint1, LK.TutorialMissionDonorsRecipientsHint2, true);
            yield return planet.Mission.WaitForTotalCompletion();

            // Input is disabled and the letterbox shown before the mission is cleared and the
            // camera moves for the forest giant's arrival.
            Game.EnableUserInput(false, GameplayActionBit.Move);
            Game.ShowLetterBox(true, giantAbilityDisabled: GameplayActionBit.Move);
            planet.Mission = null;

            cameraMove = Game.MoveCamera(firstCiv.Center, SetCameraTargetZoom.Medium, true, TimeSpan.FromSeconds(3));
            yield return new WaitForSeconds(planet, 3f);

            // The forest giant spawns on the first civilization's centre patch, with only its R
            // slot disabled at this point.
            this.forestGiant = new Giant(planet, GiantType.Forest, true);
            this.forestGiant.Position = firstCiv.Center.RelativeCenterIndex;
            this.forestGiant.Abilities[AbilitySlot.R].IsEnabled = false;
            planet.Giants.Add(this.forestGiant);

            yield return new WaitForSeconds(planet, 5f);

            Game.ShowLetterBox(false, giantAbilityDisabled: GameplayActionBit.Move);
            Game.EnableUserInput(true, GameplayActionBit.Move);

            SetMission(LK.TutorialMissionForestGiantName, LK.TutorialMissionForestGiantDescription, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.TutorialMissionGrowCivilizationName, LK.TutorialMissionGrowCivilizationDescription,
                LK.TutorialMissionGrowCivilizationHint1, LK.TutorialMissionGrowCivilizationHint2, false);

            // Starts at 1 and is raised to 2 only once the population check below passes. The
            // nomad loop further down spawns nomads until the planet has this many cities.
            int CityCountForCivSpawn = 1;
            bool isPopulationLargeEnough = false;

            while (!isPopulationLargeEnough)
            {
                // Sums Population, Wealth and Technology over all civilizations and floors the
                // result. For example, 30 + 20 + 11.5 gives 61.5, which floors to 61 and passes
                // the check against 60, while a total of exactly 60 does not pass.
                int largerPopulationSum = (int)Math.Floor(planet.Civilizations.Aggregate(0f, (sum, civ) => sum + civ.Population + civ.Wealth + civ.Technology));

                if (largerPopulationSum > 60)
                {
                    CityCountForCivSpawn = 2;
                    isPopulationLargeEnough = true;
                }

                yield return null;
            }

            dialog = Game.Show(L.Get(LK.TutorialDialogTalkToSettlements), true, DialogBoxButtons.Continue);
            Game.Controller.IsGameplayPaused = true;
            yield return dialog.Wait();
            Game.Controller.IsGameplayPaused = false;

            // Every ability slot of the ocean and swamp giants, and the forest giant's R and V, is
            // turned off. Only the two Q slots enabled just below stay usable for the resource
            // mission.
            this.oceanGiant.Abilities[AbilitySlot.V].IsEnabled = false;
            this.oceanGiant.Abilities[AbilitySlot.D].IsEnabled = false;
            this.oceanGiant.Abilities[AbilitySlot.R].IsEnabled = false;
            this.swampGiant.Abilities[AbilitySlot.Q].IsEnabled = false;
            this.swampGiant.Abilities[AbilitySlot.D].IsEnabled = false;
            this.swampGiant.Abilities[AbilitySlot.R].IsEnabled = false;
            this.swampGiant.Abilities[AbilitySlot.V].IsEnabled = false;
            this.forestGiant.Abilities[AbilitySlot.R].IsEnabled = false;
            this.forestGiant.Abilities[AbilitySlot.V].IsEnabled = false;

            SetMission(LK.T2_MISSION_ACQUIRE_RESOURCES_NAME, LK.T2_MISSION_ACQUIRE_RESOURCES_DESCRIPTION,
                LK.T2_HINT_ACQUIRE_RESOURCES_1, LK.T2_HINT_ACQUIRE_RESOURCES_2, false);
            oceanGiant.Abilities[AbilitySlot.Q].IsEnabled = true;
            forestGiant.Abilities[AbilitySlot.Q].IsEnabled = true;

            // The same run scan as the ocean one, but it counts consecutive Grass patches. The
            // longest run is again kept across passes.
            bool hasLongestFarmlandLand = false;
            int longestFarmlandSequence = 0;
            int currentFarrmlandSequence = 0;
            Patch farmlandSequenceStart = null;

            while (true)
            {
                foreach (Patch patch in planet.Surface)
                {
                    if (patch.Type != PatchType.Grass)
                    {
                        currentFarrmlandSequence = 0;
                        continue;
                    }
            
                    if (currentFarrmlandSequence == 0)
                        farmlandSequenceStart = patch;
            
                    currentFarrmlandSequence++;
            
                    if (currentFarrmlandSequence > longestFarmlandSequence)
                        longestFarmlandSequence = currentFarrmlandSequence;
                }
            
                // A run of at least 10 Grass patches ends the loop, which rescans every 2 seconds.
                if (longestFarmlandSequence >= 10)
                    hasLongestFarmlandLand = true;
            
                yield return new WaitForSeconds(planet, 2f);
            
                if (hasLongestFarmlandLand)
                    break;
            }

            planet.Mission.HasNext = true;
            yield return planet.Mission.WaitForTotalCompletion();

            // The swamp giant's V slot is unlocked for the next mission, and the camera moves to
            // that giant.
            swampGiant.Abilities[AbilitySlot.V].IsEnabled = true;

            SetMission(LK.T2_DISASTER_PLAYGROUND_NAME, LK.T2_DISASTER_PLAYGROUND_DESCRIPTION, LK.T2_DISASTER_PLAYGROUND_HINT_1, LK.T2_DISASTER_PLAYGROUND_HINT_2, false);
            cameraMove = Game.MoveCamera(swampGiant.Patch, SetCameraTargetZoom.Medium, true, TimeSpan.FromSeconds(3));
            
            while (true)
            {
                bool hasSpecialAsset = false;

                foreach (Patch patch in planet.Surface)
                {
                    // Polls every step for any patch whose special asset is named Stoat.
                    if (patch.HasSpecialAsset && patch.SpecialAsset.Definition.Name == "Stoat")
                        hasSpecialAsset = true;
                }
                yield return null;

                if (hasSpecialAsset)
                    break;
            }

            planet.Mission.HasNext = true;
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.T2_MISSION_DESTROY_CIV_NAME, LK.T2_MISSION_DESTROY_CIV_DESCRIPTION,
                LK.T2_MISSION_DISABLE_GIANTS_HINT, LK.T2_MISSION_DISABLE_GIANTS_HINT_2, true);
            yield return planet.Mission.WaitForTotalCompletion();

            planet.Mission = null;

            // Spawns nomads until CityCount reaches CityCountForCivSpawn. The argument is 12f
            // while there are no cities and 0f after that, and unlike the first civilization loop
            // there is no delay before the spawn.
            while (planet.CityCount < CityCountForCivSpawn)
            {
                if (planet.Nomads.Count == 0)
                {
                    Patch settlementB = ChooseForertSettlement(planet.CityCount >= 1 ? 0f : 12f);
                    if (settlementB != null)
                    {
                        SpawnNomad(settlementB, 0f);
                    }
                }

                yield return null;
            }
            planet.Mission = null;

            // Intro civ2

            firstCiv.Episode = 4;

            // The second civilization is taken as the first one, other than the first civilization,
            // that is not highly apathetic. If none qualify, First throws.
            var secondCiv = planet.Civilizations.Where(c => c != firstCiv && !c.IsHighlyApathetic).First();

            // The second civilization is introduced with the same cutscene order: input off,
            // letterbox on, a 2-second pan and a 2.8-second wait.
            Game.EnableUserInput(false, GameplayActionBit.Move);
            Game.ShowLetterBox(true, giantAbilityDisabled: GameplayActionBit.Move);

            cameraMove = Game.MoveCamera(secondCiv.Center, SetCameraTargetZoom.Close, true, TimeSpan.FromSeconds(2));
            yield return new WaitForSeconds(planet, 2.8f);

            Game.ShowLetterBox(false, giantAbilityDisabled: GameplayActionBit.Move);
            Game.EnableUserInput(true, GameplayActionBit.Move);
            yield return null;

            dialog = Game.Show(L.Get(LK.TutorialDialogSecondCivilization), true, DialogBoxButtons.Continue);
            Game.Controller.IsGameplayPaused = true;
            yield return dialog.Wait();
            Game.Controller.IsGameplayPaused = false;

            // This mission is shown for 3 seconds only and is then replaced without being awaited.
            SetMission(LK.TutorialMissionSecondCivilizationName, LK.TutorialMissionSecondCivilizationDescription, hasNext: false);
            yield return new WaitForSeconds(planet, 3f);

            SetMission(LK.TutorialMissionRockGiantName, LK.TutorialMissionRockGiantDescription, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.TutorialMissionRockGiantArrivalName, LK.TutorialMissionRockGiantArrivalDescription, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            planet.Mission = null;
            cameraMove = Game.MoveCamera(secondCiv.Center, SetCameraTargetZoom.Medium, true, TimeSpan.FromSeconds(2));
            yield return new WaitForSeconds(planet, 1f);

            // The rock giant spawns on the second civilization's centre patch with V and D
            // disabled. The 5-second wait before the next mission lets the arrival play out.
            this.rockGiant = new Giant(planet, GiantType.Rock, true);
            this.rockGiant.Position = secondCiv.Center.RelativeCenterIndex;
            this.rockGiant.Abilities[AbilitySlot.V].IsEnabled = false;
            this.rockGiant.Abilities[AbilitySlot.D].IsEnabled = false;
            planet.Giants.Add(this.rockGiant);

            yield return new WaitForSeconds(planet, 5f);

            SetMission(LK.T2_DIALOG_SCANNING_TILES_NAME, LK.T2_DIALOG_SCANNING_TILES_DESCRIPTION, LK.T2_HINT_SCANNING_1, LK.T2_HINT_SCANNING_2, false);

            bool hasSetScanningPlants = false;
            while (!hasSetScanningPlants)
            {
                // Requires a Stoat asset holding at least 3 valuables. The cast assumes every
                // Stoat special asset is a ProvidingAsset, and it throws for any other type.
                if (planet.Surface.Any(p => p.HasSpecialAsset && p.SpecialAsset.Definition.Name == "Stoat" && (float)((ProvidingAsset)p.SpecialAsset).Valuables >= 3f))
                    hasSetScanningPlants = true;

                yield return null;
            }

            planet.Mission.HasNext = true;
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.TutorialMissionValuablesName, LK.TutorialMissionValuablesDescription, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            // The forest giant's V slot is unlocked before the forest-abilities mission that
            // explains it.
            forestGiant.Abilities[AbilitySlot.V].IsEnabled = true;

            SetMission(LK.TutorialMissionForestAbilitiesName, LK.TutorialMissionForestAbilitiesDescription, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.T2_DIALOG_SHIELDING_TILES_NAME, LK.T2_DIALOG_SHIELDING_TILES_DESCRIPTION, hasNext: false);

            bool hasSetShieldingPlants = false;
            while (true)
            {
                // Shielding is detected by any special asset named Blueberry. The flag is not
                // reset inside the loop, so once it is found it stays set.
                foreach (var patch in planet.Surface)
                {
                    if (patch.HasSpecialAsset && patch.SpecialAsset.Definition.Name == "Blueberry")
                        hasSetShieldingPlants = true;
                }

                yield return null;

                if (hasSetShieldingPlants)
                    break;
            }

            planet.Mission.HasNext = true;
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.TutorialMissionShieldingName, LK.TutorialMissionShieldingDescription, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.T2_DIALOG_IRRIGATION_TILES_NAME, LK.T2_DIALOG_IRRIGATION_TILES_DESCRIPTION, hasNext: false);

            bool hasSetToxicityPlants = false;
            while (true)
            {
                // Irrigation is detected by any special asset named Strawberry, checked on every
                // step.
                foreach (var patch in planet.Surface)
                {
                    if (patch.HasSpecialAsset && patch.SpecialAsset.Definition.Name == "Strawberry")
                        hasSetToxicityPlants = true;
                }

                yield return null;

                if (hasSetToxicityPlants)
                    break;
            }

            planet.Mission.HasNext = true;
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.TutorialMissionIrrigationName, LK.TutorialMissionIrrigationDescription, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.TutorialMissionProjectsName, LK.TutorialMissionProjectsDescription, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            // Challenge 2

            civChallengeController.SpawnCivChallenge(secondCiv, "Tut3Shrine");

            // Looked up by description name, so the earlier challenge, still listed on the planet,
            // cannot be picked by mistake.
            CivChallenge challenge2 = planet.Challenges.Where(c => c.Description.Name == "Tut3Shrine").First();

            Game.EnableUserInput(false, GameplayActionBit.Move);
            Game.ShowLetterBox(true, giantAbilityDisabled: GameplayActionBit.Move);

            cameraMove = Game.MoveCamera(challenge2.Patch, SetCameraTargetZoom.Close, false, TimeSpan.FromSeconds(2));
            yield return new WaitForSeconds(planet, 1.8f);

            Game.ShowLetterBox(false, giantAbilityDisabled: GameplayActionBit.Move);
            Game.EnableUserInput(true, GameplayActionBit.Move);

            SetMission(LK.TutorialMissionChallenge2Name, LK.TutorialMissionChallenge2Description, LK.TutorialChallenge2Hint, LK.TutorialChallenge2Hint2, false);

            // Before the second challenge, every ocean slot except Q and every swamp slot is
            // enabled. The forest and rock giants keep their current slots.
            this.oceanGiant.Abilities[AbilitySlot.V].IsEnabled = true;
            this.oceanGiant.Abilities[AbilitySlot.D].IsEnabled = true;
            this.oceanGiant.Abilities[AbilitySlot.R].IsEnabled = true;
            this.swampGiant.Abilities[AbilitySlot.Q].IsEnabled = true;
            this.swampGiant.Abilities[AbilitySlot.D].IsEnabled = true;
            this.swampGiant.Abilities[AbilitySlot.R].IsEnabled = true;
            this.swampGiant.Abilities[AbilitySlot.V].IsEnabled = true;

            // Same success and failure handling as the first challenge: any failure leads to a
            // paused restart dialog and then a call to Game.Restart.
            while (challenge2.State != CivChallengeState.Done)
            {
                if (challenge2.State == CivChallengeState.Failed)
                {
                    dialog = Game.Show(L.Get(LK.TutorialDialogProjectFailedRestart), true, DialogBoxButtons.Continue);
                    Game.Controller.IsGameplayPaused = true;
                    yield return dialog.Wait();
                    Game.Controller.IsGameplayPaused = false;
                    Game.Restart();
                }

                yield return null;
            }

            planet.Mission = null;
            yield return new WaitForSeconds(planet, 5f);

            dialog = Game.Show(L.Get(LK.TutorialDialogChallenge2Done), true, DialogBoxButtons.Continue);
            Game.Controller.IsGameplayPaused = true;
            yield return dialog.Wait();
            Game.Controller.IsGameplayPaused = false;

            yield return new WaitForSeconds(planet, 5f);

            // The second civilization's Apathy initial value is raised to 120 just before the
            // apathy dialog explains it. This civilization has no zero multiplier modifier on
            // Apathy.
            secondCiv.Apathy.InitialValue = 120f;

            dialog = Game.Show(L.Get(LK.TutorialDialogApathy), true, DialogBoxButtons.Continue);
            Game.Controller.IsGameplayPaused = true;
            yield return dialog.Wait();
            Game.Controller.IsGameplayPaused = false;

            SetMission(LK.TutorialMissionApathyName, LK.TutorialMissionApathyDescription, hasNext: true);
            yield return planet.Mission.WaitForTotalCompletion();

            SetMission(LK.TutorialMissionLastGiantsName, LK.TutorialMissionLastGiantsDescription, hasNext: false);
            // The last-giants mission is shown for 15 seconds, then each giant gets its remaining
            // locked slot before the destruction mission.
            yield return new WaitForSeconds(planet, 15f);

            this.swampGiant.Abilities[AbilitySlot.R].IsEnabled = true;
            this.forestGiant.Abilities[AbilitySlot.R].IsEnabled = true;
            this.oceanGiant.Abilities[AbilitySlot.V].IsEnabled = true;
            this.rockGiant.Abilities[AbilitySlot.D].IsEnabled = true;

            SetMission(LK.TutorialMissionDestroyCivilizationName, LK.TutorialMissionDestroyCivilizationDescription,
                LK.TutorialMissionDestroyCivilizationHint1, LK.TutorialMissionDestroyCivilizationHint2, false);

            // Episode is set to 100 on the second civilization, and the script then waits every
            // step until its HP is zero or less.
            secondCiv.Episode = 100;

            while (secondCiv.HP > 0f)
                yield return null;

            yield return new WaitForSeconds(planet, 7f);

            dialog = Game.Show(L.Get(LK.TutorialDialogFinished), true, DialogBoxButtons.Continue);
            Game.Controller.IsGameplayPaused = true;
            yield return dialog.Wait();

            Game.Controller.IsGameplayPaused = false;
            // The flag is set only after the final dialog is dismissed and gameplay is unpaused,
            // and it is the last thing this iterator does.
            TutorialFinished = true;
        }
    }
}
