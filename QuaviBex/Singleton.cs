/*
 * Provides one lazily created instance of T, reachable through Instance or its short alias I.
 */
using System.Threading;

namespace QuaviBex
{
    public abstract class Singleton<T> where T : class, new ()
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    var val = new T ();
                    // Racing threads may each construct a T, but only the first stored one is kept
                    // and returned to everyone.
                    Interlocked.CompareExchange (ref instance, val, null);
                }

                return instance;
            }
        }

        public static T I
        {
            get { return Instance; }
        }
    }
}
