/*
 * Drives the people of one civilization on each tick. A spawn timer either adds a new guy near the
 * city center or sends surplus idle guys away. Then every guy is updated: movement, plus spears,
 * mountain damage and death for military guys. Guys whose update says they should go are removed.
 * The spawn timer persists between ticks, and removals wait until every guy has been updated.
 */
using Microsoft.Xna.Framework;

using System;
using System.Collections.Generic;
using System.Linq;

using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Tasks;
using Reus.Settings.Model;

using QuaviBex;
using QuaviBex.Extensions;

using Steamworks;

namespace Reus.Controller.Civilizations {
    public class Humanity : StepController {
        /// <summary>
        /// Hard cap on guys per city; it is also installed as a validation range on AllowedNoGuys,
        /// and Spawn applies it again with Math.Min.
        /// </summary>
        public const int MaxGuysPerCity = 48;

        public readonly HumanityParameters parameters;

        private readonly Planet planet;
        private float spawnAlarm;

        public Civilization Civilization { get;  set; }

        public Humanity(Civilization civilization) {
            parameters = civilization.Parameters.Humanity;
            Civilization = civilization;
            // The validation-priority range modifier keeps the civilization's allowed guy count
            // between 0 and MaxGuysPerCity.
            Civilization.AllowedNoGuys.Add(new RangeValueChainModifier(0, MaxGuysPerCity, ValueChainModifierPriority.Validation));
            planet = Civilization.Planet;
            // Starting at zero means the first tick with any elapsed time drives the alarm
            // negative and spawns at once.
            spawnAlarm = 0;
        }

        private void UpdateGuys(GameTime gameTime) {
            spawnAlarm -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Looping lets one long frame spawn several times. Each pass adds SpawnDelay times (1
            // + 0.5 × a random float), e.g. delay 2 and random 0.4 give 2.4 seconds. The alarm
            // resets even when Spawn adds no one.
            while (spawnAlarm < 0) {
                Spawn(Civilization);
                spawnAlarm += parameters.SpawnDelay * (1 + 0.5f * RandomHelper.NextFloat());
            }
            // Where is lazy, so ToArray runs UpdateGuy on every guy before Kill removes any,
            // keeping Guys unchanged while it is enumerated.
            Civilization.Guys.Where(guy => UpdateGuy(guy, gameTime))
                .ToArray().Foreach(Kill);
        }

        private void Kill(Guy guy) {
            Civilization.Guys.Remove(guy);
        }

        /// <summary>
        /// True only for a dying guy whose DieSlowly reports it is finished; a guy that is not
        /// dying always gives false.
        /// </summary>
        private bool UpdateKills(Guy guy, GameTime gameTime) {
            if(guy.Dying) {
                if(guy.DieSlowly(gameTime)) {
                    return true;
                }
            }
            return false;
        }

        private void Spawn(Civilization civ) {
            // At most one guy spawns per call. Its position is a random city-center patch index
            // plus a random fraction, divided by the patch count, e.g. index 10, fraction 0.3, 100
            // patches gives 0.103.
            if (civ.WorkingGuys.Count() < Math.Min(civ.AllowedNoGuys, MaxGuysPerCity)) {
                float prosperity = RandomHelper.NextFloat();
                civ.Guys.Add(new Guy(civ, (civ.CityCenter.Shuffle(RandomHelper.Random).First().Index+RandomHelper.NextFloat())/planet.PlanetPatchCount, prosperity, false));
                return;
            }
            // Over-population check: the limit is 1.2 × (pending leave tasks + allowed count + 1),
            // e.g. allowed 10 with no leave tasks gives 13.2, so a 14th working guy triggers it.
            // The break ends the loop once no taskless, non-dedicated guy is left.
            while (civ.WorkingGuys.Count() > (civ.TaskList.OfType<LeaveCivilizationTask>().Count() + civ.AllowedNoGuys +1) * 1.2f && civ.WorkingGuys.Any()) {
                var idleGuy =
                    civ.WorkingGuys.FirstOrDefault(
                        g => g.Task == null && !g.IsDedicated);
                if (idleGuy != null) {
                    idleGuy.ReplaceTask(new LeaveCivilizationTask(planet));
                }
                else {
                    break;
                }
            }
        }

        /// <summary>
        /// Returns true when the guy should be removed. That is a living military guy with no task,
        /// or any guy that has finished dying slowly.
        /// </summary>
        private bool UpdateGuy(Guy guy, GameTime gameTime) {
            if(!guy.Dying) {
                UpdateMovement(guy, gameTime);
            }
            if(guy is MilitaryGuy) {
                var military = (MilitaryGuy)guy;
                military.Spears.UpdateSpears();
                if (!military.Dying) {
                    // Mountain damage scales with MaxHP and elapsed time, e.g. MountainDamage 0.1,
                    // MaxHP 50, 0.01 s removes 0.05 HP.
                    if (military.Patch.Type == PatchType.Mountain) {
                        military.HP -= military.Civilization.Parameters.War.MountainDamage*military.MaxHP * (float) gameTime.ElapsedGameTime.TotalSeconds;
                    }
                    if(military.HP <= 0) {
                        // Deaths caused by a giant or a mountain raise giant hate. During a hunt
                        // they also drain the Penalty bar, which GiantHuntingPolicy ends at zero.
                        if(military.HurtByGiant || military.Patch.Type == PatchType.Mountain) {
                            military.Civilization.GiantHate += Civilization.Parameters.GiantHunting.MilitaryUnitDeathGiantHate;
                            if(military.Civilization.IsGiantHunting) {
                                military.Civilization.Penalty -= Civilization.Parameters.GiantHunting.MilitaryUnitDeathPenaltyBarGiant;
                            }
                        }
                        military.StartDyingSlowly();
                        military.InvokePropertyChanged(GuyProperties.Status);
                    }
                    else if(military.Task == null) {
                        return true;
                    }
                }
            }
            return UpdateKills(guy, gameTime);
        }

        private void UpdateMovement(Guy guy, GameTime gameTime) {
            if (guy.Task == null) {
                // Only taskless guys wander. When the alarm runs out they pick a random free spot
                // in the center, and the next delay is TargetChangeTime times 3 plus up to 3.5
                // more.
                guy.GoalChangeAlarm -= gameTime.ElapsedGameTime.TotalSeconds;
                if (guy.GoalChangeAlarm < 0) {
                    guy.GoalPosition = Civilization.RandomFreePositionInCenter();
                    guy.GoalChangeAlarm += parameters.TargetChangeTime*(3 + 3.5*RandomHelper.NextFloat());
                }
            }
            if (guy.OnGoal) {
                if(guy.Task == null) {
                    guy.SetAnimationState(guy.IdleAnimationName);
                }
            }
            else if(!(guy is MilitaryGuy) || !((MilitaryGuy)guy).IsAttacking) {
                guy.SetAnimationState(guy.WalkAnimationName,guy.MaxSpeed);
            }
            // A military guy gets the patch bonus only while it stands on a patch whose type
            // matches its civilization's type.
            Patch currentPatch = planet.Surface[guy.PatchIndex];
            if (guy is MilitaryGuy) {
                ((MilitaryGuy)guy).HasPatchBonus = currentPatch.Type == guy.Civilization.CivilizationType;
            }
        }

        protected override void Tick(GameTime gameTime) {
            UpdateGuys(gameTime);
        }

        public override float TickRate { get { return 0.01f; } }
    }
}
