/*
 * Reports memory use as an unsigned count, so it can never be negative.
 */
namespace QuaviBex.Content
{
    public interface ISizableResource
    {
        ulong GetMemoryUsage();
    }
}
