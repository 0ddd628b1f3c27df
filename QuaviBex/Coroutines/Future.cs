/*
 * Holds a result that arrives later. OnResult stores it and marks it finished, and Value throws
 * until then.
 */
using System;

namespace QuaviBex.Coroutines
{
    public class Future<T> : IFuture<T>
    {
        private T result;
        private bool hasResult;

        public T Value
        {
            get
            {
                if (!hasResult)
                    throw new Exception("No result available yet..");

                return this.result;
            }
        }

        /// <summary>
        /// Calling this again replaces the stored result.
        /// </summary>
        public void OnResult(T result)
        {
            this.result = result;
            this.hasResult = true;
        }

        public bool IsFinished { get { return this.hasResult; } }
    }
}
