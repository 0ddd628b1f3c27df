/*
 * Named unit of work that is advanced by Tick, with IsDone reporting completion.
 */
namespace QuaviBex.Coroutines
{
    public interface ICoroutine : INamedObject
    {
        bool IsDone { get; }
        void Tick();
    }
}
