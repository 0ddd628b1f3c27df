/*
 * Completes a task when one watched property of a source object changes, optionally only once a
 * validation function over the source returns true.
 */
namespace Reus.Model.MissionBoard
{
    using System;

    internal class ObjectStateTask<S, T> : Task
        where S : INotifyPropertyChanged<T>
        where T : struct
    {
        private readonly T property;
        private readonly Func<S, bool> validationMethod;

        public S Source { get; private set; }

        public ObjectStateTask(S source, T property, string description)
            : this(source, property, null, description)
        {
        }

        public ObjectStateTask(S source, T property, Func<S, bool> validationFunc, string description)
            : base(description)
        {
            Source = source;
            this.property = property;
            this.validationMethod = validationFunc;

            // Subscribes through the source's per-property PropertyChanged indexer, so only
            // changes to this one property reach the handler.
            Source.PropertyChanged[this.property] += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs<T> e)
        {
            if (this.validationMethod == null || this.validationMethod(this.Source))
            {
                // Unsubscribes before completing so later changes cannot fire again; when
                // validation fails, the handler stays attached and retries on the next change.
                Source.PropertyChanged[property] -= OnPropertyChanged;
                IsCompleted = true;
            }
        }
    }
}
