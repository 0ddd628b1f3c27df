/*
 * Lists of unlock names, split into locked and unlocked.
 */
namespace Reus.Model
{
    public interface IUnlockService
    {
        string[] LockedUnlocks { get; }
        string[] UnlockedUnlocks { get; }
    }
}
