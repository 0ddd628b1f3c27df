/*
 * Coroutine helper that yields null each step until the given operation reports finished.
 */
using System.Collections;
using System.Collections.Generic;
using QuaviBex.Coroutines;

namespace QuaviBex.Extensions
{
    public static class IAsyncEx
    {
        public static IEnumerator Wait(this IAsync async)
        {
            while (!async.IsFinished)
                yield return null;
        }
    }
}
