/*
 * Base for triggers that listen to named events. Subclasses attach and detach ProcessEvents on
 * their sources and filter what arrives. Matches go to ActOnEvent, which re-raises them as
 * OnTriggerFired with the original sender.
 */
namespace Reus.Controller.Unlock.UnlockConditions.UnlockTriggers
{
  public abstract class EventTrigger<T>
  {
    public delegate void OnTrigger(object o, T eventType);
    public event OnTrigger OnTriggerFired;

    public string EventName { get; set; }

    public abstract void RegisterEventHandler();
    public abstract void DeregisterEventHandler();

    protected abstract void ProcessEvents(object o, T eventType);

    protected EventTrigger(string eventName)
    {
      EventName = eventName;
    }

    protected void ActOnEvent(object o, T eventType)
    {
      if (OnTriggerFired != null)
        OnTriggerFired(o, eventType);
    }
  }
}
