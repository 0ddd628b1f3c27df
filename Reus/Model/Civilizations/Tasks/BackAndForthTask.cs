using System.Collections;
using Microsoft.Xna.Framework;

namespace Reus.Model.Civilizations.Tasks
{
    /// <summary>
    /// A job done at a spot: the worker walks to Destination, works there for RequiredTime
    /// seconds, and walks back to where he started unless Switch already ended the task.
    /// </summary>
    public abstract class BackAndForthTask : AbstractTask
    {
        protected BackAndForthTask(Planet planet) : base(planet)
        {
        }

        public float RequiredTime { get; set; }

        /// <summary>
        /// Called before the walk out; by default the worker sets off walking.
        /// </summary>
        protected virtual void Start()
        {
            Worker.SetAnimationState(Worker.WalkAnimationName, 0);
        }

        protected abstract void Arrived();

        protected abstract void Switch();

        public override IEnumerator Execute()
        {
            Start();
            var home = Worker.Position;
            yield return GoToDestination(true);
            Progress = TaskProgress.Busy;
            Arrived();
            yield return new WaitForSeconds(Planet, RequiredTime);
            Switch();
            if (Progress != TaskProgress.Busy)
                yield break;
            Destination = home;
            yield return GoToDestination(true);
            Progress = TaskProgress.Finished;
        }
    }
}
