/*
 * Base for linked chains of values: enumeration starts at this node and follows Next, yielding
 * each node's Value until a node reports HasValue false. That end node's Value is never read.
 */
using System.Collections;
using System.Collections.Generic;

namespace QuaviBex.Linq
{
    internal abstract class AbstractChain<T> : IChain<T>
    {
        #region IChain<T> Members

        public abstract IChain<T> Next { get; }

        public abstract T Value { get; }

        public abstract bool HasValue { get; }

        #endregion

        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            IChain<T> current = this;

            while (current.HasValue)
            {
                yield return current.Value;
                current = current.Next;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
