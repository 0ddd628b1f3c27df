/*
 * Reports that a dialog box opened or closed, carrying the DialogBoxAction that opened it.
 */
namespace Reus.Actions
{
    public class DialogBoxEventAction : IUserAction
    {
        /* Change with new event types */
        public enum EventType 
        { 
            Opened, 
            Closed,
            /// <summary>
            /// Shown and Clicked are aliases of Opened and Closed, so they compare equal.
            /// </summary>
            Shown = Opened,
            Clicked = Closed
        }
        
        public DialogBoxEventAction(DialogBoxAction openAction, EventType @event)
        {
            this.Event = @event;
            this.OpenAction = openAction;
        }

        public DialogBoxAction OpenAction { get; private set; }

        public EventType Event { get; private set; }

    }
}
