/*
 * Base task holding a description and a completion flag, raising an event when either changes;
 * subclasses set completion through the protected setter.
 */
namespace Reus.Model.MissionBoard
{
    using System;

    public class Task
    {
        private bool isCompleted;
        private string description;

        public event EventHandler Completed;
        public event EventHandler DescriptionChanged;

        public bool IsCompleted
        {
            get { return isCompleted; }
            protected set
            {
                // Setting true when already complete is ignored, but any other assignment,
                // including false over false, raises Completed.
                if (value && isCompleted)
                    return;

                isCompleted = value;
                var handler = Completed;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                // Raises DescriptionChanged only when the value differs, comparing strings by
                // value.
                if (description != value)
                {
                    description = value;
                    var handler = DescriptionChanged;
                    if (handler != null)
                        handler(this, EventArgs.Empty);
                }
            }
        }

        public Task(string description)
        {
            Description = description;
        }
    }
}
