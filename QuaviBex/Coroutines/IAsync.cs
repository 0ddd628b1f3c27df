/*
 * Exposes a single completion flag for asynchronous work.
 */
namespace QuaviBex.Coroutines
{
    public interface IAsync
    {
        bool IsFinished { get; }
    }
}
