/*
 * A civilian walks to a random free spot in the civilization's centre, sweeps there with a broom
 * sound for 4 to 8 seconds, then finishes.
 */
using QuaviBex;

namespace Reus.Model.Civilizations.Tasks
{
    public class SweepTask : BackAndForthTask
    {
        public SweepTask(Planet planet)
            : base(planet)
        {
            this.RequiredTime = 4.0f + RandomHelper.NextFloat() * 4.0f;
        }


        protected override void Start()
        {
            this.Destination = this.Worker.Civilization.RandomFreePositionInCenter();
        }
        
        protected override void Arrived()
        {
            this.Worker.SetAnimationState("Sweeping", 0.0);
            this.Worker.PlaySound("Humans/Bezem");
        }

        protected override void Switch()
        {
            this.Worker.SetAnimationState("Walk", 0.0);
            // Stops the sound started in Arrived.
            this.Worker.KillSound("Humans/Bezem");
            this.Progress = TaskProgress.Finished;
        }
    }
}
