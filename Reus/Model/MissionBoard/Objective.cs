/*
 * Tracks an objective made of tasks and raises Completed when its tasks are all done. The
 * constructor copies the tasks into an array and subscribes to each unfinished one. Each task
 * completion then rechecks every task to set IsCompleted.
 */
namespace Reus.Model.MissionBoard
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class Objective
    {
        private bool isComplete;

        public event EventHandler Completed;

        public string Description { get; private set; }
        public string Tooltip { get; private set; }
        public Task[] Tasks { get; private set; }

        public ObservableCollection<Hint> Hints { get; private set; }

        public bool IsCompleted
        {
            get { return isComplete; }
            set 
            {
                isComplete = value;
                // Setting true raises Completed on every assignment, even when already complete;
                // setting false raises nothing.
                if (isComplete)
                {
                    var handler = Completed;
                    if (handler != null)
                        handler(this, EventArgs.Empty);
                }
            }
        }

        public Objective(string description, string tooltip, IEnumerable<Task> tasks, IEnumerable<Hint> hints)
        {
            if (tasks == null)
                throw new ArgumentNullException("tasks");

            Description = description;
            Tooltip = tooltip;
            Tasks = tasks.ToArray();
            // An empty task list counts as complete at once; the field is set directly, so no
            // event fires during construction.
            isComplete = Tasks.Length == 0 || Tasks.All(t => t.IsCompleted);
            Hints = new ObservableCollection<Hint>(hints != null ? hints.ToArray() : new Hint[] {});

            if (!IsCompleted)
                foreach (var task in Tasks)
                    if (!task.IsCompleted)
                        task.Completed += OnTaskCompleted;
        }

        public Objective(string description, string tooltip, params Task[] tasks)
            : this(description, tooltip, (IEnumerable<Task>)tasks, null)
        {
        }

        private void OnTaskCompleted(object sender, EventArgs e)
        {
            var task = (Task)sender;
            // Detaches from the finished task; with two tasks, the first completion sets false and
            // the second sets true, raising Completed.
            task.Completed -= OnTaskCompleted;
            IsCompleted = Tasks.All(t => t.IsCompleted);
        }
    }
}
