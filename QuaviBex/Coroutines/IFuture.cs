/*
 * Asynchronous result whose covariant T lets an IFuture<string> serve as an IFuture<object>.
 */
namespace QuaviBex.Coroutines
{
    public interface IFuture<out T> : IAsync
    {
        T Value { get; }
    }
}
