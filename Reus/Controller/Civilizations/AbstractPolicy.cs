/*
 * Base for civilization policies. It binds a policy to one civilization, caches that
 * civilization's task list, and forwards new tasks with the policy's current Drift, which each
 * subclass sets in UpdateDrift.
 */
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Tasks;

namespace Reus.Controller.Civilizations
{
    public abstract class AbstractPolicy:StepController,IPolicy
    {
        public float Drift
        {
            get;
            set;
        }

        public float WorkForce
        {
            get;set;
        }

        public Civilization Civilization
        {
            get;
            set;
        }
        public Reus.Model.Planet Planet {
            get {
                return Civilization.Planet;
            }
        }

        protected TaskList taskList;

        protected AbstractPolicy(Civilization model)
        {
            Civilization = model;
            taskList = model.TaskList;
        }

        protected void CreateTask(AbstractTask task)
        {
            // The task is queued with whatever Drift holds now, so UpdateDrift should run first
            // for current weighting.
            Civilization.CreateTask(task, Drift);

        }

        public abstract float UpdateDrift();
    }
}
