/*
 * Makes a worker pester the nearest giant while that giant stands on its civilization's land. The
 * task picks a greedy or irresponsible animation, then loops until five game seconds pass without
 * the worker tracking a giant. Each pass walks up to the giant, stops at a random begging
 * distance, shows a demand and plays a begging voice. The worker then stands and turns to face the
 * giant until it moves away. FindGiantToFollow resets the five-second timer whenever the walk asks
 * for its target, so a long chase keeps the task alive. CleanUp restores the default animations,
 * facing and sounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.Model.Civilizations.Conversations;
using Reus.Model.Giants;
using Reus.Settings.Model;
using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Model.Civilizations.Tasks {
    public class AskGiantTask : AbstractTask {
        /// <summary>
        /// Seconds of game time allowed without tracking a giant before the task finishes.
        /// </summary>
        private const float MaxGiantLessTime = 5f;

        private readonly string animation;
        private float begRange;
        private Giant giant;
        private TimeSpan lastGiantTime;
        private float yOffset;

        public AskGiantTask(Planet planet)
            : base(planet) {
            // Two of the three handled values pick Greedy, so that animation is chosen twice as
            // often as Irresponsible.
            switch (RandomHelper.NextInt32(0, 3)) {
                case 0:
                case 1:
                    animation = "Greedy";
                    break;
                case 2:
                    animation = "Irresponsible";
                    break;
            }
        }

        /// <summary>
        /// True when the giant's patch belongs to the worker's civilization, so begging stops once
        /// the giant leaves its land.
        /// </summary>
        private bool GiantInRange {
            get { return giant.Patch.Owner == Worker.Civilization; }
        }

        public override IEnumerator Execute() {
            lastGiantTime = Planet.GameTime;

            Worker.WalkAnimationName = animation + "_Walk";
            Worker.IdleAnimationName = animation + "_Idle";
            Worker.Item = (Item) RandomHelper.NextInt32(0, 2);

            // With lastGiantTime at 100s the loop stops once game time reaches 105s. The timer
            // only moves forward while FindGiantToFollow is being called.
            while (lastGiantTime.TotalSeconds + MaxGiantLessTime > Planet.GameTime.TotalSeconds) {
                // Picks the giant closest to the civilization by patch index. With no giants, the
                // worker just stands still until the timer runs out.
                giant = Planet.Giants.OrderBy(g => Worker.Civilization.GetDistance(g.Patch.Index)).FirstOrDefault();
                if (giant != null) {
                    while (GiantInRange && Worker.Patch.Type != PatchType.Mountain) {
                        Worker.FacingDirection = 0;
                        Worker.Thought = "";

                        // A new height and stopping distance each round keep several beggars from
                        // bunching on the same spot. begRange is in patch widths.
                        yOffset = RandomHelper.NextFloat(0.1f, 0.9f);
                        begRange = RandomHelper.NextFloat(1f, 3f);

                        Worker.SetAnimationState(Worker.WalkAnimationName, 0);
                        // The walk ends when the giant leaves, the worker reaches a mountain, or
                        // it comes within begRange patch widths. Example: with begRange 2 and 40
                        // patches, it stops within 0.05 of the giant.
                        yield return new Follow(Worker, FindGiantToFollow,
                            () => !GiantInRange || Worker.Patch.Type == PatchType.Mountain ||
                                  Worker.GetDistance(giant.Position) < begRange/Planet.PlanetPatchCount);

                        if (GiantInRange) {
                            Worker.Thought = PickDemand();
                            Worker.SetAnimationState(Worker.IdleAnimationName, 0);
                            if (Worker.Male) {
                                Worker.PlaySound("Voices/Begging_Male");
                            }
                            else {
                                Worker.PlaySound("Voices/Begging_Female");
                            }

                            // The worker targets its own position, so it stays put. The condition
                            // turns it toward the giant each tick. Because && binds tighter than
                            // ||, it ends when the giant is farther than 1.2 times begRange and
                            // not on a mountain, or when the giant is out of range.
                            yield return new Follow(Worker, () => Worker.Position, () => {
                                float signedDistance = Worker.GetSignedDistance(giant.Position);
                                Worker.FacingDirection = Math.Sign(signedDistance);
                                return Math.Abs(signedDistance) >
                                       begRange*1.2/Planet.PlanetPatchCount && giant.Patch.Type != PatchType.Mountain ||
                                       !GiantInRange;
                            });
                            Worker.KillAllSounds();
                        }

                        // Compares the share of begging tasks among working guys with half the
                        // irresponsibility ratio. Example: 3 such tasks among 10 workers gives
                        // 0.3, which exceeds 0.25 when the ratio is 0.5, so this task is marked
                        // Voided.
                        if (Worker.Civilization.TaskList.OfType<AskGiantTask>().Count()/
                            ((float) Worker.Civilization.WorkingGuys.Count()) > 0.5f*Worker.Civilization.IrresponsibilityRatio) {
                            Progress = TaskProgress.Voided;
                        }
                        yield return null;
                    }
                }

                Worker.StandStill();
                yield return null;
            }
            Progress = TaskProgress.Finished;
        }

        private string PickDemand() {
            // About 30% of the time no demand is shown.
            if (RandomHelper.NextFloat() < 0.3f) {
                return "";
            }

            // Limits topics to those tagged with these resource icons. TalkOfTheDay then picks one
            // at random.
            string[] tagRestrictions = new[] {"gear", "chemistry", "coins", "diamond", "apple", "pear"};
            Topic[] topics = ModelSettings.Instance.ConversationNetwork.RetrieveTopics(tagRestrictions);
            return Worker.Civilization.TalkOfTheDay.GetRandomTopic(topics).Name;
        }

        public override void CleanUp() {
            base.CleanUp();
            // Setting the goal to the current position drops any leftover walk target.
            Worker.GoalPosition = Worker.Position;
            Worker.Thought = "";
            Worker.WalkAnimationName = "Walk";
            Worker.IdleAnimationName = "Idle";
            Worker.FacingDirection = 0;
            Worker.KillAllSounds();
        }

        /// <summary>
        /// Has a side effect: it resets the idle timer, so as long as the worker follows a giant
        /// the outer loop keeps running.
        /// </summary>
        private Vector2 FindGiantToFollow() {
            lastGiantTime = Planet.GameTime;
            return new Vector2(giant.Position, yOffset);
        }
    }
}
