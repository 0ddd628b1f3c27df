/*
 * Marks an asynchronous operation as done: IsFinished stays false until OnFinished is called, and
 * only this class can set it.
 */
namespace QuaviBex.Coroutines
{
	public class Async : IAsync
    {
		public void OnFinished()
        {
            IsFinished = true;
        }

		public bool IsFinished { get; private set; }
	}
}
