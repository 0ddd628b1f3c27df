using System.Collections;

namespace QuaviBex.Coroutines
{
    /// <summary>
    /// A wait yielded from a coroutine; the coroutine runs it as a nested routine until MoveNext
    /// returns false.
    /// </summary>
    public interface IYieldInstruction : IEnumerator
    {
    }
}
