using System.Collections.Generic;

namespace QuaviBex.Collections
{
    /// <summary>
    /// Compares dictionary keys that are either a WeakKeyReference to a T or a bare T, by their
    /// targets. A key whose target has been collected equals only itself.
    /// </summary>
    internal sealed class WeakKeyComparer<T> : IEqualityComparer<object>
        where T : class
    {
        private readonly IEqualityComparer<T> comparer;

        /// <summary>
        /// A null comparer means the default one for T.
        /// </summary>
        public WeakKeyComparer(IEqualityComparer<T> comparer)
        {
            this.comparer = comparer ?? EqualityComparer<T>.Default;
        }

        public int GetHashCode(object obj)
        {
            var weakKey = obj as WeakKeyReference<T>;
            return weakKey != null ? weakKey.HashCode : comparer.GetHashCode((T)obj);
        }

        public new bool Equals(object x, object y)
        {
            bool xIsDead, yIsDead;
            T first = GetTarget(x, out xIsDead);
            T second = GetTarget(y, out yIsDead);

            if (xIsDead || yIsDead)
                return x == y;

            return comparer.Equals(first, second);
        }

        private static T GetTarget(object obj, out bool isDead)
        {
            var weakKey = obj as WeakKeyReference<T>;
            if (weakKey == null)
            {
                isDead = false;
                return (T)obj;
            }

            var target = (T)weakKey.Target;
            isDead = target == null;
            return target;
        }
    }
}
