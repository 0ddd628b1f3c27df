using System.Collections.Generic;

namespace QuaviBex.Linq
{
    /// <summary>
    /// Reads each item of the source the first time its node is reached and keeps it, so the
    /// source is enumerated at most once however often the chain is.
    /// </summary>
    internal class LazyChain<T> : AbstractChain<T>
    {
        private readonly IEnumerator<T> source;
        private bool evaluated;
        private bool hasValue;
        private T value;
        private LazyChain<T> next;

        private LazyChain(IEnumerator<T> source)
        {
            this.source = source;
        }

        public static LazyChain<T> Create(IEnumerable<T> source)
        {
            return new LazyChain<T>(source.GetEnumerator());
        }

        /// <summary>
        /// Nodes share one enumerator; a node exists only once the one before it has read, so they
        /// read in order.
        /// </summary>
        private void Evaluate()
        {
            if (evaluated)
                return;

            hasValue = source.MoveNext();
            if (hasValue)
            {
                value = source.Current;
                next = new LazyChain<T>(source);
            }

            evaluated = true;
        }

        public override IChain<T> Next { get { Evaluate(); return next; } }

        public override T Value { get { Evaluate(); return value; } }

        public override bool HasValue { get { Evaluate(); return hasValue; } }
    }
}
