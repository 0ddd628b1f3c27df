/*
 * Reports whether something is locked globally.
 */
namespace Reus.Model
{
    public interface IGloballyLockable
    {
        bool IsGloballyLocked { get; }
    }
}
