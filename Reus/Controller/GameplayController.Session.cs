#region Using Statements

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Reus.Actions;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Animals;
using Reus.Model.Aspects;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Challenges;
using Reus.Model.Giants;
using Reus.Model.Requirements;
using Reus.Settings.Model;
using QuaviBex;
using QuaviBex.Coroutines;
using QuaviBex.Extensions;
using QuaviBex.Graphics;
using QuaviBex.Input;
using QuaviBex.UI;
using Reus.Controller.Civilizations.High_Level;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion

namespace Reus.Controller {
    public partial class GameplayController : StepController {
        #region CheckMissions

        /// <summary>
        /// Builds the mission text by appending one entry from Missions per condition that holds,
        /// each preceded by the two characters backslash and n rather than a real newline; it
        /// returns an empty string when nothing matches. Indexes 0 to 17 are read, each only when
        /// its condition holds. Example: two civilizations, no war marks and realProsperity 320
        /// append entries 1, 4, 6 and 7, but not 3, which needs 450.
        /// </summary>
        public string CheckMissions(int realProsperity)
        {
            string nextMission = "";
            //CIV COUNTING MISSIONS
            if (planet.Civilizations.Count == 1)
            {
                nextMission += "\\n" + Missions[0];
            }
            if (planet.Civilizations.Count == 2 || planet.Civilizations.Count == 3)
            {
                nextMission += "\\n" + Missions[1];
            }
            if (planet.Civilizations.Count > 3)
            {
                nextMission += "\\n" + Missions[2];
            }
            //CIV STATS MISSIONS
            if (realProsperity >= 450)
            {
                nextMission += "\\n" + Missions[3];
            }
            // Entry 4 needs at least one civilization and none with any war mark; the count guard
            // keeps an empty planet from qualifying.
            if (planet.Civilizations.Count(c => c.WarMarks.Count > 0) == 0 && planet.Civilizations.Count > 0)
            {
                nextMission += "\\n" + Missions[4];
            }
            // Entry 5 needs only one civilization with two or more war marks.
            if (planet.Civilizations.Count(c => c.WarMarks.Count >= 2) > 0)
            {
                nextMission += "\\n" + Missions[5];
            }
            //CULTURE MISSIONS
            if (realProsperity >= 150)
            {
                nextMission += "\\n" + Missions[6];
            }
            if (realProsperity >= 300)
            {
                nextMission += "\\n" + Missions[7];
            }
            //CIV TYPE MISSIONS
            if (planet.Civilizations.Count(c => c.CivilizationType == PatchType.Desert) == planet.Civilizations.Count && planet.Civilizations.Count > 0)
            {
                nextMission += "\\n" + Missions[8];
            }
            if (planet.Civilizations.Count(c => c.CivilizationType == PatchType.Forest) == planet.Civilizations.Count && planet.Civilizations.Count > 0)
            {
                nextMission += "\\n" + Missions[9];
            }
            if (planet.Civilizations.Count(c => c.CivilizationType == PatchType.Swamp) == planet.Civilizations.Count && planet.Civilizations.Count > 0)
            {
                nextMission += "\\n" + Missions[10];
            }
            // Entry 11 needs at least one desert, one forest and one swamp civilization at the
            // same time, whatever other types exist.
            if (planet.Civilizations.Count(c => c.CivilizationType == PatchType.Desert) > 0)
            {
                if (planet.Civilizations.Count(c => c.CivilizationType == PatchType.Forest) > 0)
                {
                    if (planet.Civilizations.Count(c => c.CivilizationType == PatchType.Swamp) > 0)
                    {
                        nextMission += "\\n" + Missions[11];
                    }
                }
            }
            //CIV STAT MISSIONS 2
            if (planet.Civilizations.Count(c => c.Technology >= 150)>0)
            {
                nextMission += "\\n" + Missions[12];
            }
            if (planet.Civilizations.Count(c => c.Population >= 150) > 0)
            {
                nextMission += "\\n" + Missions[13];
            }
            if (planet.Civilizations.Count(c => c.Wealth >= 150) > 0)
            {
                nextMission += "\\n" + Missions[14];
            }
            //CIV STAT MISSIONS 3
            if (planet.Civilizations.Count(c => c.Technology>50)==0 && planet.Civilizations.Count>0)
            {
                nextMission += "\\n" + Missions[15];
            }
            if (planet.Civilizations.Count(c => c.Wealth > 50) == 0 && planet.Civilizations.Count > 0)
            {
                nextMission += "\\n" + Missions[16];
            }
            if (planet.Civilizations.Count(c => c.Population > 50) == 0 && planet.Civilizations.Count > 0)
            {
                nextMission += "\\n" + Missions[17];
            }
            return nextMission;
        }

        #endregion

        /// <summary>
        /// Adds the four giants in the order Ocean, Forest, Rock, Swamp, each at a random position
        /// between 0.2 and 0.3, then resets the city-destroyed time and prosperity before placing
        /// boosts.
        /// </summary>
        private void InitializeNormalGameplay()
        {
            Giant oceanGiant = new Giant(this.planet, GiantType.Ocean, false)
            {
                Position = RandomHelper.NextFloat(0.2f, 0.3f)
            };
            this.planet.Giants.Add(oceanGiant);
            Giant forestGiant = new Giant(this.planet, GiantType.Forest, false)
            {
                Position = RandomHelper.NextFloat(0.2f, 0.3f)
            };
            this.planet.Giants.Add(forestGiant);
            Giant rockGiant = new Giant(this.planet, GiantType.Rock, false)
            {
                Position = RandomHelper.NextFloat(0.2f, 0.3f)
            };
            this.planet.Giants.Add(rockGiant);
            Giant swampGiant = new Giant(this.planet, GiantType.Swamp, false)
            {
                Position = RandomHelper.NextFloat(0.2f, 0.3f)
            };
            this.planet.Giants.Add(swampGiant);
            this.planet.LastCityDestroyed = TimeSpan.FromSeconds(0);
            this.planet.Prosperity = 0;

            // Places ten fertility boosts: each starts at a random patch and walks forward,
            // wrapping with modulo, to the next patch with no boost. The ten therefore land on ten
            // different patches, and the loop needs at least ten boost-free patches to finish.
            for (int i = 0; i < 10; i++)
            {
                int index = RandomHelper.NextInt32(0, planet.Surface.Count());
                while (planet.Surface[index].Boost != null)
                    index = (index + 1) % planet.Surface.Count();
                planet.Surface[index].Boost = new FertilityBoost(1, 0, -75, 0, 0, 0, planet.GameTime, NatureAssetType.All, false, 600d);
            }

            // Ambassadors are handed out only when the settings ask for a random start; otherwise
            // the giants start with none from this method.
            if (this.planet.Settings.RandomStart)
            {
                this.RandomStart(oceanGiant, rockGiant, forestGiant, swampGiant);

            }

            // The later assignment wins, so patch 1 ends marked as wasteland.
            this.planet.Surface[1].IsWasteland = false;
            this.planet.Surface[1].IsWasteland = true;
        }

        /// <summary>
        /// Gives each giant one random ambassador and gives two chosen giants a second one, so six
        /// are added in all. The pick values map 0 to ocean, 1 to rock, 2 to forest and 3 to swamp,
        /// matching the blocks below rather than the parameter order.
        /// </summary>
        private void RandomStart(Giant oceanGiant, Giant rockGiant, Giant forestGiant, Giant swampGiant)
        {
            int firstPick = RandomHelper.NextInt32(0, 4);
            int secondPick = RandomHelper.NextInt32(0, 4);
            // When both draws match, firstPick moves to a neighbour so two different giants get
            // the extra ambassador. Example: both draws 3 gives picks 2 and 3 (forest and swamp);
            // both draws 1 gives 2 and 1 (forest and rock).
            if (firstPick == secondPick)
            {
                if (firstPick == 3)
                    firstPick -= 1;
                else
                    firstPick += 1;
            }

            PrepareRandomGiant(oceanGiant, RandomHelper.NextInt32(0, 6));
            if (firstPick == 0 || secondPick == 0)
                PrepareRandomGiant(oceanGiant, RandomHelper.NextInt32(0, 6));

            PrepareRandomGiant(rockGiant, RandomHelper.NextInt32(0, 6));
            if (firstPick == 1 || secondPick == 1)
                PrepareRandomGiant(rockGiant, RandomHelper.NextInt32(0, 6));

            PrepareRandomGiant(forestGiant, RandomHelper.NextInt32(0, 6));
            if (firstPick == 2 || secondPick == 2)
                PrepareRandomGiant(forestGiant, RandomHelper.NextInt32(0, 6));


            PrepareRandomGiant(swampGiant, RandomHelper.NextInt32(0, 6));
            if (firstPick == 3 || secondPick == 3)
                PrepareRandomGiant(swampGiant, RandomHelper.NextInt32(0, 6));
        }

        /// <summary>
        /// Maps randomNr to one of six ambassador definitions looked up by name; 0 to 4 map to
        /// their own branch and any other value, 5 included, falls to the swamp ambassadress. Every
        /// ambassador is created on patch 21 before being added to the giant.
        /// </summary>
        private void PrepareRandomGiant(Giant giant, int randomNr)
        {
            Ambassador amb;

            if (randomNr == 0)
            {
                amb = new Ambassador(ModelSettings.Instance.AmbassadorDefinitions["Forest Ambassador"], planet.Surface[21]);
            }
            else if (randomNr == 1)
            {
                amb = new Ambassador(ModelSettings.Instance.AmbassadorDefinitions["Forest Ambassadress"], planet.Surface[21]);
            }
            else if (randomNr == 2)
            {
                amb = new Ambassador(ModelSettings.Instance.AmbassadorDefinitions["Desert Ambassador"], planet.Surface[21]);
            }
            else if (randomNr == 3)
            {
                amb = new Ambassador(ModelSettings.Instance.AmbassadorDefinitions["Desert Ambassadress"], planet.Surface[21]);
            }
            else if (randomNr == 4)
            {
                amb = new Ambassador(ModelSettings.Instance.AmbassadorDefinitions["Swamp Ambassador"], planet.Surface[21]);
            }
            else
            {
                amb = new Ambassador(ModelSettings.Instance.AmbassadorDefinitions["Swamp Ambassadress"], planet.Surface[21]);
            }

            giant.AddAmbassador(amb);
        }

        /// <summary>
        /// Runs as a coroutine: each dialog is shown and the routine yields until its future
        /// completes, so dialogs appear one after another rather than stacked. TutorialFinished is
        /// set only after the last dialog is dismissed.
        /// </summary>
        private IEnumerator Lose(LoseReason reason)
        {
            IFuture<DialogBoxResult> result;

            if (reason == LoseReason.HumansDied)
            {
                result = Game.Show("[M:You have failed to achieve harmony. The last human civilization roaming your planet has been destroyed. It will take centuries before a new human population ascends to civilization. For now, we have to wait...]", true, DialogBoxButtons.Ok, "UI/Screens/GenericLoss");
                yield return result.Wait();
            }
            else if (reason == LoseReason.EnslaveGiant)
            {
                // An enslaved giant shows three loss texts in a fixed sequence, one per screen
                // image, each waited on before the next.
                result = Game.Show("[M:You have failed to achieve harmony. Humans captured and enslaved one of your giants. It will spend years used for waging war and production. With no regard for balance, humans exploit nature and destroy the very things providing for them. It's a matter of time before this generation is wiped from the planet's surface, and your giant is once again free...]", true, DialogBoxButtons.Ok, "UI/Screens/populationloss2");
                yield return result.Wait();
                result = Game.Show("[M:You have failed to achieve harmony. Humans captured one of your giants, and started researching its power. With no regard of balance, humans exploit its new findings, destroying nature that provides for them. It's a matter of time before this generation is wiped of the planet's surface, and your giant is once again free....]", true, DialogBoxButtons.Ok, "UI/Screens/Scienceloss");
                yield return result.Wait();
                result = Game.Show("[M:You have failed to achieve harmony. Humans captured and started exploiting one of your giants. It will be put up for display as a show of power and wealth. Without nature providing for them, the humans will soon fall from their pride and into despair. It's a matter of time before this generation is wiped from the planet's surface, and your giant is once again free....]", true, DialogBoxButtons.Ok, "UI/Screens/Wealthloss");
                yield return result.Wait();
            }
            else
            {
                // Any reason other than the two above falls back to the localized generic loss
                // text, shown without a screen image.
                result = Game.Show(L.Get(LK.StartupScreenLoseGameExplanationText1), true, DialogBoxButtons.Ok);
                yield return result.Wait();
            }

            this.TutorialFinished = true;
        }

        /// <summary>
        /// Shows the win dialog and ends once it is dismissed; unlike Lose it leaves
        /// TutorialFinished untouched.
        /// </summary>
        private IEnumerator Win()
        {
            IFuture<DialogBoxResult> result = Game.Show("[M:Harmony has been achieved. This generation will thrive in balance. However, we are not wise and strong enough to stand the test of time. We must embrace this generation. Its spirit will enforce generations to come.]", true, DialogBoxButtons.Ok, "UI/Screens/WinScreen");
            yield return result.Wait();
        }

        /// <summary>
        /// Runs each controller step: store the time, run the current step action if one is set,
        /// fire due delayed actions, mirror the giant count, then advance coroutines last so they
        /// see the state left by everything before.
        /// </summary>
        protected override void Tick(GameTime gameTime)
        {
            this.totalGameTime = gameTime.TotalGameTime;

            if (this.stepAction != null)
            {
                this.stepAction(gameTime);
            }

            // The whole delayed-action list is scanned each tick, so it need not be sorted by
            // time; actions whose time is not yet reached stay for a later tick.
            LinkedListNode<KeyValuePair<TimeSpan, Action>> node = this.delayedAction.First;
            while (node != null)
            {
                LinkedListNode<KeyValuePair<TimeSpan, Action>> next;

                KeyValuePair<TimeSpan, Action> current = node.Value;
                if (current.Key <= gameTime.TotalGameTime)
                {
                    // A due action runs before its node is removed. The next node is read before
                    // Remove, because a LinkedList node that has been removed no longer points to
                    // its neighbours.
                    node.Value.Value();
                    next = node.Next;
                    node.List.Remove(node);
                }
                else
                {
                    next = node.Next;
                }

                node = next;
            }

            this.GiantCount = this.planet.Giants.Count;

            this.coroutines.Tick();
        }

        /// <summary>
        /// Starts a nomad group 0.02 of relative index to one random side of the target and sends
        /// it to the target. The random 0 or 1 is turned into -1 or +1. Example: target at 0.5
        /// gives a start at 0.48 for +1 or 0.52 for -1. Returns the start patch.
        /// </summary>
        private Patch SpawnNomad(Patch target, float min = 0f)
        {
            int random = RandomHelper.NextInt32(0, 2);
            if (random == 0)
            {
                random = -1;
            }
            float index = target.RelativeCenterIndex + 0.02f * -random;
            Patch currentPatch = this.planet.Surface.GetPatchFromRelativeIndex(index);
            this.planet.Nomads.Add(new Nomads(currentPatch, target, min));
            return currentPatch;
        }

        /// <summary>
        /// Tries up to 150 times to find a destination between 0.2 and 0.8 of relative index below
        /// the target, stopping at the first whose settle value is above 0. If none is found, the
        /// last patch tried is used anyway. Example: target at 0.9 and a draw of 5 gives 0.4.
        /// </summary>
        private Patch SpawnMirroredNomad(Patch target, Patch start = null)
        {
            Patch right = null;
            float maxV = 0f;
            for (int i = 0; i < 150; i++)
            {
                float index = target.RelativeCenterIndex - RandomHelper.NextFloat(2f, 8f) * 0.1f;
                right = this.planet.Surface.GetPatchFromRelativeIndex(index);
                if (this.nomadController.ComputeSettleValue(right) > maxV)
                {
                    break;
                }
            }
            int random = RandomHelper.NextInt32(0, 2);
            if (random == 0)
            {
                random = -1;
            }
            // The start is 0.05 to a random side of the chosen destination unless the caller
            // passed one; the group travels to that destination, not to the target itself.
            float idex = right.RelativeCenterIndex + 0.05f * -random;
            if (start == null)
            {
                start = this.planet.Surface.GetPatchFromRelativeIndex(idex);
            }
            this.planet.Nomads.Add(new Nomads(start, right, 0f));
            return start;
        }

        /// <summary>
        /// Any patch scoring at least the best value so far and at least the minimum can take over.
        /// Once a first candidate is held, each later candidate takes over only with about a 60%
        /// chance, when a draw of 0 to 99 is above 40. So the result is a randomized near-best
        /// patch rather than the strict maximum. Because bestValue starts at 0, patches with negative
        /// values are never taken even with a negative minimum. The method returns null when no
        /// patch qualifies.
        /// </summary>
        public Patch ChooseSettlement(float minimumValue = 3f)
        {
            Patch bestPatch = null;
            float bestValue = 0f;
            int percent = 60;
            foreach (Patch current in this.planet.Surface)
            {
                float value = this.nomadController.ComputeSettleValue(current);
                if (value >= bestValue && value >= minimumValue)
                {
                    if (bestPatch == null)
                    {
                        bestPatch = current;
                        bestValue = value;
                    }
                    else
                    {
                        int randomNr = RandomHelper.NextInt32(0, 100);
                        if (randomNr > 100 - percent)
                        {
                            bestPatch = current;
                            bestValue = value;
                        }
                    }
                }
            }
            return bestPatch;
        }

        /// <summary>
        /// Same randomized near-best choice as ChooseSettlement, limited to forest patches.
        /// Non-forest patches get -1, which is below the starting best value of 0, so they can
        /// never be picked whatever the minimum. The default minimum of 0 lets a forest patch
        /// scoring exactly 0 be chosen.
        /// </summary>
        public Patch ChooseForertSettlement(float minimumValue = 0f)
        {
            Patch bestPatch = null;
            float bestValue = 0f;
            int percent = 60;
            foreach (Patch current in this.planet.Surface)
            {
                float value = this.nomadController.ComputeSettleValue(current);
                if (current.Type != PatchType.Forest)
                {
                    value = -1f;
                }
                if (value >= bestValue && value >= minimumValue)
                {
                    if (bestPatch == null)
                    {
                        bestPatch = current;
                        bestValue = value;
                    }
                    else
                    {
                        int randomNr = RandomHelper.NextInt32(0, 100);
                        if (randomNr > 100 - percent)
                        {
                            bestPatch = current;
                            bestValue = value;
                        }
                    }
                }
            }
            return bestPatch;
        }

        /// <summary>
        /// Same as the forest variant but limited to desert patches; any other type scores -1 and
        /// is never picked, and null comes back when no desert patch reaches the minimum.
        /// </summary>
        public Patch ChooseDesertSettlement(float minimumValue = 0f)
        {
            Patch bestPatch = null;
            float bestValue = 0f;
            int percent = 60;
            foreach (Patch current in this.planet.Surface)
            {
                float value = this.nomadController.ComputeSettleValue(current);
                if (current.Type != PatchType.Desert)
                {
                    value = -1f;
                }
                if (value >= bestValue && value >= minimumValue)
                {
                    if (bestPatch == null)
                    {
                        bestPatch = current;
                        bestValue = value;
                    }
                    else
                    {
                        int randomNr = RandomHelper.NextInt32(0, 100);
                        if (randomNr > 100 - percent)
                        {
                            bestPatch = current;
                            bestValue = value;
                        }
                    }
                }
            }
            return bestPatch;
        }

        public override float TickRate {
            get {
                return 0.1f;
            }
        }

        /// <summary>
        /// Debug helper: creates a civilization on patch 1 and attaches one challenge per
        /// definition, ordered by level, on patches 6, 7, 8 and onward. The surface needs six more
        /// patches than there are definitions.
        /// </summary>
        public void DebugCivChallenges()
        {
            Civilization civ = new Civilization(this.planet, this.planet.Surface[1], 0.5f, "Civ");
            civ.Name = "Debug 2";
            IOrderedEnumerable<CivChallengeDescription> colchallenges = from s in ModelSettings.Instance.ChallengeDefinitions
                                                                        orderby s.Level
                                                                        select s;
            int i = 0;
            foreach (var challengeDef in colchallenges)
            {
                this.planet.Challenges.Add(new CivChallenge(civ, challengeDef, this.planet.Surface[6 + i]));
                i++;
            }

            // Prints every challenge on the planet, including any that were there before this
            // call.
            foreach (var c in this.planet.Challenges)
            {
                Debug.WriteLine(c.Description.Name);
            }
            // The civilization is added to the planet only after its challenges have been created
            // and printed.
            this.planet.Civilizations.Add(civ);
        }

        /// <summary>
        /// Debug helper: places one source per animal definition on patches 0, 1, 2 and onward, so
        /// the surface needs at least as many patches as there are definitions.
        /// </summary>
        public void DebugAnimalSources()
        {
            int totalIndex = 0;
            foreach (AnimalDefinition animal in ModelSettings.Instance.AnimalDefinitions.Definitions)
            {
                Patch patch = this.planet.Surface[totalIndex];
                // Only the first patch-type requirement is used to lock the patch type;
                // definitions without one, or with a type not handled below, leave the patch as it
                // is.
                List<PatchTypeRequirement> requirements = animal.Requirements.OfType<PatchTypeRequirement>().ToList();
                if (requirements.Count > 0)
                {
                    PatchTypeRequirement requirement = requirements.First();
                    if (requirement.Type == PatchType.Forest)
                    {
                        patch.DebugLockPatchType(PatchType.Forest);
                    }
                    if (requirement.Type == PatchType.Swamp)
                    {
                        patch.DebugLockPatchType(PatchType.Swamp);
                    }
                    if (requirement.Type == PatchType.Ocean)
                    {
                        patch.DebugLockPatchType(PatchType.Ocean);
                    }
                    if (requirement.Type == PatchType.Mountain)
                    {
                        patch.DebugLockPatchType(PatchType.Mountain);
                    }
                    if (requirement.Type == PatchType.Desert)
                    {
                        patch.DebugLockPatchType(PatchType.Desert);
                    }
                }
                // Every source is spawned with all stat values at zero.
                this.planet.Animals.SpawnAnimalSource(animal, patch, new ScalableAssetStatWrapper(0f, 0f, 0f, 0f, 0f), null, false);

                totalIndex++;
            }
        }
    }
}
