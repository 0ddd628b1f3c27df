/*
 * Property keys for a guy: evil, on fire, task, thought, dead and status.
 */
namespace Reus.Model.Civilizations
{
    public enum GuyProperties
    {
        Evil,
        OnFire,
        Task,
        Thought,
        Dead,
        Status
    }
}
