using QuaviBex;

namespace Reus.Model.Civilizations.Tasks
{
    /// <summary>
    /// An idle worker sits down at a free spot in the city centre for 5 to 15 seconds.
    /// </summary>
    public class SitTask : BackAndForthTask
    {
        public SitTask(Planet planet) : base(planet)
        {
            RequiredTime = RandomHelper.NextFloat(5, 15);
        }

        protected override void Start()
        {
            Destination = Worker.Civilization.RandomFreePositionInCenter();
        }

        protected override void Arrived()
        {
            Worker.SetAnimationState("Sit", 0);
        }

        protected override void Switch()
        {
            Worker.SetAnimationState(Worker.IdleAnimationName, 0);
            Progress = TaskProgress.Finished;
        }
    }
}
