/*
 * Makes a worker panic: it runs three times faster to random free spots in the civilization's
 * centre, picking a new one after up to a second each time, for 10 to 18 seconds of game time.
 * Each time the civilization is hurt the countdown restarts, so the panic lasts while harm
 * continues. Execute raises NumberOfPanicingGuys, adds the speed modifier, subscribes to IsHurt
 * and overrides animations, and CleanUp undoes each of these.
 */
namespace Reus.Model.Civilizations.Tasks
{
    using System.Collections;

    using QuaviBex;

    public class PanicTask : AbstractTask
    {
        private MultiplyValueChainModifier speedMultiplier;

        private System.TimeSpan panickingSince;

        private readonly float panicTime;

        public PanicTask(Planet planet)
            : base(planet)
        {
            // The timer starts at construction, not when Execute first runs.
            this.panickingSince = this.Planet.GameTime;

            this.panicTime = RandomHelper.NextFloat(10.0f, 18.0f);
        }

        public override IEnumerator Execute()
        {
            this.Worker.Civilization.NumberOfPanicingGuys += 1;

            this.Worker.MaxSpeed.Add(this.speedMultiplier = new MultiplyValueChainModifier(3.0f, ValueChainModifierPriority.Initial));

            this.Worker.Civilization.IsHurt += this.OnCivilizationHurt;

            yield return null;

            // Dedicated workers keep their normal animations; others get Happy or Panic with equal
            // odds.
            if (!this.Worker.IsDedicated)
            {
                string mood = RandomHelper.NextFloat() < 0.5f ? "Happy" : "Panic";
                this.Worker.IdleAnimationName = mood;
                this.Worker.WalkAnimationName = mood;
            }

            while (this.panickingSince.TotalSeconds + this.panicTime > this.Planet.GameTime.TotalSeconds)
            {
                this.Worker.GoalPosition = this.Worker.Civilization.RandomFreePositionInCenter();

                yield return new WaitForSeconds(this.Planet, RandomHelper.NextFloat(0f, 1f));
            }

            // done panicing
            this.Worker.MaxSpeed.Remove(this.speedMultiplier);
            
            this.Progress = TaskProgress.Finished;
        }

        private void OnCivilizationHurt(object sender, System.EventArgs e)
        {
            // Resetting the start time pushes the loop's end to panicTime seconds after this hit.
            this.panickingSince = this.Planet.GameTime;
        }

        public override void CleanUp()
        {
            this.Worker.Civilization.IsHurt -= this.OnCivilizationHurt;

            this.Worker.MaxSpeed.Remove(this.speedMultiplier);
            this.Worker.IdleAnimationName = this.Worker.StandardIdleAnimationName;
            this.Worker.WalkAnimationName = this.Worker.StandardWalkAnimationName;

            this.Worker.Civilization.NumberOfPanicingGuys -= 1;

            base.CleanUp();
        }
    }
}
