/*
 * A scheduler that runs a civilization's shared TaskList, which is the same list object as
 * Civilization.TaskList. Each tick it first assigns queued non-military tasks to free workers,
 * drawing tasks at random weighted by priority. It then starts a coroutine for each newly
 * scheduled task, removes tasks that are terminated or marked to dissipate and frees their
 * workers, and finally advances all task coroutines. When a guy leaves the civilization, the guy's
 * task is marked ToDissipate, so the next tick cleans it up.
 */
using System.Collections.Generic;
using System.Linq;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Tasks;
using QuaviBex.Coroutines;
using QuaviBex.Extensions;
using Microsoft.Xna.Framework;

namespace Reus.Controller.Civilizations
{
    public class Foreman : StepController
    {
        public Civilization Civilization { get; set; }

        #region TaskList

        private readonly TaskList taskList;
        private readonly CoroutineCollection taskCoroutines;

        #endregion

        protected override void Tick(GameTime gameTime)
        {
            AbstractTask[] queuedTasks;
            // The queued set is recomputed on every pass, because each pass either schedules a
            // task or removes it. The loop ends when nothing queued is left or when no worker is
            // free.
            while ((queuedTasks = taskList.Where(task => !(task is MilitaryTask) && task.Progress == AbstractTask.TaskProgress.Queued).ToArray()).Any())
            {
                var sum = queuedTasks.Sum(task => task.Priority);
                // This is a roulette-wheel draw. With priorities 1 and 3 the sum is 4; for random
                // 2.5 the running total 1 is below it and is skipped, and 4 is not, so the second
                // task is chosen. If every priority is 0, random is 0 and the first task is
                // picked.
                var random = sum * QuaviBex.RandomHelper.NextFloat();
                var passedPriority = 0.0f;
                var taskToSchedule = queuedTasks.SkipWhile(task => (passedPriority += task.Priority) < random).First();

                // A valid task that finds no free worker stops scheduling for this tick. The
                // remaining tasks stay Queued for a later tick.
                if (taskToSchedule.CheckValidity(Civilization))
                {
                    if (Appoint(taskToSchedule))
                    {
                        continue;
                    }
                    break;
                }
                // A task that fails its validity check is dropped from the list without ever being
                // scheduled.
                taskList.Remove(taskToSchedule);
            }

            // start the tasks
            var taskCollection = taskList.ToArray();
            foreach (var task in taskCollection)
            {
                // Checking Coroutine for null starts each scheduled task exactly once, even though
                // this check runs every tick.
                if (task.Progress == AbstractTask.TaskProgress.Scheduled && task.Coroutine == null)
                {
                    task.Coroutine = taskCoroutines.StartCoroutine(task.Execute(), null);
                }
            }
            // clean terminated tasks
            foreach (var task in taskCollection)
            {
                // if the task is terminated or shell be dissipated
                if (task.Progress == AbstractTask.TaskProgress.Terminated || task.Progress == AbstractTask.TaskProgress.ToDissipate)
                {
                    // The worker is detached only if it still points at this task, so a worker
                    // that already holds another task keeps it.
                    if (task.Worker != null && task.Worker.Task == task)
                    {
                        task.Worker.Task = null;
                        if (!task.Worker.Dying)
                        {
                            task.Worker.SetAnimationState("Walk",0.0d);
                        }
                    }
                    // CleanUp runs only for tasks whose coroutine was started; a task dropped
                    // before it started never gets CleanUp.
                    if (task.Coroutine != null)
                    {
                        taskCoroutines.StopCoroutine(task.Coroutine);
                        task.CleanUp();
                    }
                    task.Worker = null;
                    // Removing from taskList is allowed here because the loop walks the
                    // taskCollection snapshot, not the list itself.
                    taskList.Remove(task);
                }
            }
            // tick the coroutines to let them run
            taskCoroutines.Tick();
        }

        private bool Appoint(AbstractTask task)
        {
            // A free worker has no task and is neither dying nor dedicated.
            var workingGuys = Civilization.WorkingGuys.Where(guy => guy.Task == null && !guy.Dying && !guy.IsDedicated).ToArray();
            if (workingGuys.Any())
            {
                // Picks the worker whose GoalPosition is nearest the task's Destination.
                var worker = workingGuys.OrderBy(w => Vector2.Distance(w.GoalPosition, task.Destination)).First();
                task.Progress = AbstractTask.TaskProgress.Scheduled;
                task.Worker = worker;
                worker.Task = task;
                return true;
            }
            return false;
        }

        public override float TickRate
        {
            get { return 0.1f; }
        }

        public Foreman(Civilization civ)
        {
            taskCoroutines = new CoroutineCollection();
            Civilization = civ;
            taskList = civ.TaskList;
            // This subscription lets the Foreman dissipate tasks belonging to guys that are
            // removed from Guys.
            Civilization.Guys.CollectionChanged += OnGuyCollectionChanged;
        }

        private void OnGuyCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (Guy guy in e.OldItems)
                {
                    if (guy.Task != null)
                    {
                        guy.Task.Progress = AbstractTask.TaskProgress.ToDissipate;
                    }
                }
            }
        }
    }
}
