/*
 * Base for a unit of work that a guy carries out as a coroutine. A task holds its planet, worker,
 * destination, priority and progress. Subclasses supply Execute, can use GoToDestination to walk
 * the worker there, and extend Serialize and Deserialize with their own fields.
 */
using System;
using Reus.IO;
using QuaviBex;
using QuaviBex.Coroutines;
using Microsoft.Xna.Framework;

namespace Reus.Model.Civilizations.Tasks
{
    public abstract class AbstractTask
    {
        public Planet Planet { get; private set; }

        public ICoroutine Coroutine { get; set; }
        public Vector2 Destination { get; set; }
        public TaskProgress Progress { get; set; }
        public float Priority { get; set; }

        /// <summary>
        /// Each alias shares its value with one of the five base states, so comparing against
        /// either name gives the same result.
        /// </summary>
        public enum TaskProgress
        {
            Unhandled = 0, Appointed = 1, Busy = 2, Finished = 3, Voided = 4,
            // The names the settlement's foreman and policies use for the same states.
            Queued = Unhandled, WaitingForRessources = Unhandled, Scheduled = Appointed, Terminated = Finished, ToDissipate = Voided
        }

        protected AbstractTask(Planet planet) : this()
        {
            Planet = planet;
        }

        protected AbstractTask()
        {
            Progress = TaskProgress.Unhandled;
        }

        public abstract System.Collections.IEnumerator Execute();

        public virtual Guy Worker { get; set; }

        public virtual void CleanUp()
        {
            Worker.FacingDirection = 0;
        }


        protected System.Collections.IEnumerator GoToDestination(bool allowWistling = false)
        {
            // MaxValue means a worker with whistling turned off never whistles, since the clock
            // cannot reach it.
            var whistleTime = TimeSpan.MaxValue;
            if (allowWistling)
                whistleTime = Worker.Planet.GameTime + TimeSpan.FromSeconds(RandomHelper.NextFloat(5, 120));
            Worker.GoalPosition = Destination;

            while (!Worker.OnGoal)
            {
                // A military guy on an ocean patch stops walking here, and the coroutine ends
                // without reaching the goal.
                if (Worker is MilitaryGuy && Worker.Patch.Type == Settings.Model.PatchType.Ocean)
                {
                    break;
                }
                if (Worker.Planet.GameTime >= whistleTime)
                {
                    Worker.PlaySound("Voices/Whistle");
                    // The first whistle comes 5 to 120 seconds in, and each later one 3 to 40
                    // seconds after the last.
                    whistleTime = Worker.Planet.GameTime + TimeSpan.FromSeconds(RandomHelper.NextFloat(3, 40));
                }
                // Set again each frame, so a changed Destination is followed while walking.
                Worker.GoalPosition = Destination;
                yield return null;
            }
        }

        public virtual bool CheckValidity(Civilization civ)
        {
            return true;
        }

        public virtual TokenDictionary Serialize()
        {
            var token = new TokenDictionary();

            token.Add("Progress", (int)this.Progress);
            token.Add<ISharedSerializableObject>("Worker", this.Worker);
            token.Add("Destination", this.Destination);

            return token;
        }

        public virtual void Deserialize(Token token)
        {
            this.Progress = (TaskProgress)token.GetValue<int>("Progress", 0);
            this.Worker = token.GetValue<Guy>("Worker", null);
            // The default is evaluated before the lookup, so the token must hold a worker or this
            // line throws.
            this.Destination = token.GetValue<Vector2>("Destination", this.Worker.Position);
            this.Planet = this.Worker.Planet;
            // The coroutine is not part of the token, so it is cleared here.
            this.Coroutine = null;
        }
    }
}
