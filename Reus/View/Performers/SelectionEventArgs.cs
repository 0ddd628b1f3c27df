/*
 * Event data carrying one selected value of any type, which may be null.
 */
namespace Reus.View.Performers {
    using System;

    internal class SelectionEventArgs<T>:EventArgs {
        public SelectionEventArgs(T selection) {
            this.Selection = selection;
        }

        public T Selection {get; private set;}
    }
}
