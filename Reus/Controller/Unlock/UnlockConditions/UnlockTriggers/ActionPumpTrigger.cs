/*
 * Subscribes a callback to a UserActionPump for actions of type T, optionally filtered by a
 * selection predicate, and re-raises each delivered action as OnTriggerFired. Initialize registers
 * the sink and RemoveSink detaches it. Tick drives the pump so that queued actions reach
 * ActOnEvent.
 */
using System;
using Reus.Actions;
using Reus.Model;
using QuaviBex.Collections;

namespace Reus.Controller.Unlock.UnlockConditions.UnlockTriggers
{
  public abstract class ActionPumpTrigger<T> where T : IUserAction
  {
    public delegate void OnTrigger(object o, T eventType);
    public event OnTrigger OnTriggerFired;


    protected UserActionPump UserActionPump;
    /// <summary>
    /// Handle returned by AddSink, kept so that RemoveSink can detach this exact registration.
    /// </summary>
    protected IndexedListNode<UserActionPump.SinkPump> Sink;
    protected Func<T, bool> Selection;

    protected ActionPumpTrigger(UserActionPump pump, Func<T, bool> selection = null)
    {
      UserActionPump = pump;
      Selection = selection;
    }

    public virtual void Initialize()
    {
      AddSink();
    }

    public virtual void AddSink()
    {
      Sink = UserActionPump.AddSink<T>(ActOnEvent, Selection);
    }

    public virtual void RemoveSink()
    {
      // Skips removal when AddSink has not yet run and Sink is still null.
      if (Sink != null)
        UserActionPump.Remove(Sink);
    }

    protected virtual void ActOnEvent(T actionPumpValue)
    {
      if (OnTriggerFired != null)
        OnTriggerFired(null, actionPumpValue); //we do not know, who fired the event, therefore we pass the generic null
    }

    public virtual void Tick()
    {
      UserActionPump.Pump();
    }
  }
}
