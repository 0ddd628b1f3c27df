/*
 * A worker stands still and celebrates toward a patch for 30 seconds of game time, counted from
 * the task's construction, while the civilization's allowed population is raised by one.
 * Afterwards the worker is sent off with a LeaveCivilizationTask.
 */
namespace Reus.Model.Civilizations.Tasks
{
    using System;
    using System.Collections;

    using Reus.Settings.Model;

    public class PartyTask : AbstractTask
    {
        private TimeSpan partyTime;

        private AdditiveValueChainModifier populationBoost;

        public PartyTask(Planet planet, Patch patch)
            : base(planet)
        {
            this.Patch = patch;
            this.partyTime = planet.GameTime;
        }

        public Patch Patch { get; set; }

        public override IEnumerator Execute()
        {
            this.Worker.Civilization.AllowedNoGuys.Add(this.populationBoost = new AdditiveValueChainModifier(1f, ValueChainModifierPriority.Initial));

            this.Worker.StandStill();

            // If more than 30 seconds passed before Execute ran, the party is skipped and the task
            // finishes at once.
            if (this.TimeLeft())
            {
                // Faces the patch centre: patch 3 of 20 is at x 0.175, so a worker at 0.3 gets -1.
                this.Worker.FacingDirection = Math.Sign((this.Patch.Index + 0.5f) / this.Planet.PlanetPatchCount - this.Worker.Position.X);
                this.Worker.Thought = string.Empty;

                this.Worker.SetAnimationState(GuyReaction.Happy.ToString(), 0.0);

                while (this.TimeLeft())
                {
                    yield return null;
                }

                this.Worker.FacingDirection = 0;
                this.Worker.Thought = string.Empty;
            }

            this.Progress = TaskProgress.Finished;
        }

        public override void CleanUp()
        {
            base.CleanUp();

            this.Worker.FacingDirection = 0;

            // Null when CleanUp runs before Execute added the boost.
            if (this.populationBoost != null)
            {
                this.Worker.Civilization.AllowedNoGuys.Remove(this.populationBoost);
            }

            this.Worker.ReplaceTask(new LeaveCivilizationTask(this.Planet));
        }

        private bool TimeLeft()
        {
            return this.Planet.GameTime.TotalSeconds < this.partyTime.TotalSeconds + 30.0f;
        }
    }
}
