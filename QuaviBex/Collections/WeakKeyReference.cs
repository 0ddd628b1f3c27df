using System;

namespace QuaviBex.Collections
{
    /// <summary>
    /// A weak dictionary key that keeps the hash code of its target, so the entry can still be
    /// found, and removed, after the target has been collected.
    /// </summary>
    internal sealed class WeakKeyReference<T> : WeakReference
        where T : class
    {
        public readonly int HashCode;

        public WeakKeyReference(T key, WeakKeyComparer<T> comparer)
            : base(key)
        {
            HashCode = comparer.GetHashCode(key);
        }
    }
}
