namespace Reus.Actions
{
    /// <summary>
    /// An action the game hands to the user side: queued on the <see cref="UserActionPump"/> and delivered to its sinks.
    /// </summary>
    public interface IUserAction
    {
    }
}
