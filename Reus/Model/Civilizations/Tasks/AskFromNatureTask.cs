/*
 * Sends a worker to a patch to beg for a special asset that raises one chosen stat, and shows the
 * result. Execute walks the worker there and shows a thought icon for the stat. It records the
 * request time on the civilizations and, if the patch is empty and has no challenge, waits until
 * the patch's SpecialAsset property changes. It then checks whether the worker's patch asset
 * supplies that stat and plays a happy or grumbling reaction for six seconds. CleanUp clears the
 * icon and the begging sound if the task ends early.
 */
using System;
using System.Collections;
using Microsoft.Xna.Framework;
using Reus.Model.Giants;
using QuaviBex;

namespace Reus.Model.Civilizations.Tasks {
    public class AskFromNatureTask : AbstractTask {
        private readonly Patch patch;
        private readonly CivMainStat stat;

        public AskFromNatureTask(Patch patch, CivMainStat requestedStat)
            : base(patch.Planet) {
            this.patch = patch;
            // Aims at a spot 0.42 across the patch and just above the ground line.
            Destination = new Vector2(patch.GetRelativeCoordinate(0.42f), 0.02f);

            stat = requestedStat;
        }

        public override IEnumerator Execute() {
            yield return GoToDestination(false);
            // A stat other than these three leaves the current thought unchanged.
            switch (stat) {
                case CivMainStat.Population:
                    Worker.Thought = "apple";
                    break;
                case CivMainStat.Wealth:
                    Worker.Thought = "coins";
                    break;
                case CivMainStat.Technology:
                    Worker.Thought = "gear";
                    break;
            }
            // Stamps when a request was last made, so the civilization can see how long ago the
            // last one was.
            Planet.Civilizations.LastRequest = Planet.GameTime;
            Worker.SetAnimationState(Worker.IdleAnimationName, 0);
            Worker.PlaySound("Voices/Begging_" + (Worker.Male ? "Male" : "Female"));

            // The wait is skipped when something already sits on the patch or a challenge is
            // running, so the reaction follows at once.
            if (patch.SpecialAsset == null && !patch.HasChallenge) {
                yield return WaitForRequest();
            }
            Worker.Thought = "";
            // Judged on the worker's current patch rather than the stored patch field.
            if (HappyWithResult()) {
                Worker.SetAnimationState("Happy", 0);
            }
            else {
                Worker.SetAnimationState("Irresponsible_Walk", 0);
                Worker.PlaySound("Voices/Grumble");
            }

            yield return new WaitForSeconds(Planet, 6f);

            Progress = TaskProgress.Finished;
        }

        /// <summary>
        /// Returns true only when the asset supplies the requested stat: Abundance for Population,
        /// Valuables for Wealth, Mechanics for Technology. With no special asset, or a zero value
        /// for that stat, it returns false.
        /// </summary>
        private bool HappyWithResult() {
            if (Worker.Patch.HasSpecialAsset) {
                switch (stat) {
                    case CivMainStat.Population:
                        if (Worker.Patch.SpecialAsset.Abundance > 0) {
                            return true;
                        }
                        break;
                    case CivMainStat.Wealth:
                        if (Worker.Patch.SpecialAsset.Valuables > 0) {
                            return true;
                        }
                        break;
                    case CivMainStat.Technology:
                        if (Worker.Patch.SpecialAsset.Mechanics > 0) {
                            return true;
                        }
                        break;
                }
            }
            return false;
        }

        public override void CleanUp() {
            Worker.Thought = "";
            Worker.KillSound("Voices/Begging_" + (Worker.Male ? "Male" : "Female"));
            base.CleanUp();
        }

        /// <summary>
        /// Polls once per frame until the patch reports a SpecialAsset change, then detaches the
        /// handler it attached.
        /// </summary>
        private IEnumerator WaitForRequest() {
            bool done = false;
            // The lambda captures the local flag, so the loop below sees it flip when the event
            // fires.
            EventHandler<PropertyChangedEventArgs<PatchProperties>> d = (s, e) => done = true;
            patch.PropertyChanged[PatchProperties.SpecialAsset] += d;
            while (!done) {
                yield return null;
            }
            patch.PropertyChanged[PatchProperties.SpecialAsset] -= d;
        }
    }
}
