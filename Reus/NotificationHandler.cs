/*
 * Singleton notification handler that holds a settable user action pump reference.
 */
using Reus.Actions;
using QuaviBex;

namespace Reus
{
    public class NotificationHandler : Singleton<NotificationHandler>
    {
        internal UserActionPump ActionPump { get; set; }
    }
}
