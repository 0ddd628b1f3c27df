/*
 * A handle for an aspect whose only operation is Destroy.
 */
namespace Reus.Model.Aspects
{
    public interface IAspectHandle
    {
        void Destroy();
    }
}
