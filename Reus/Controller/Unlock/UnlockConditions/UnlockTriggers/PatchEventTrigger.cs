/*
 * Listens to the Triggered event of each patch in a fixed selection and forwards only events whose
 * Name equals EventName, so one trigger can watch many patches for one named event.
 */
using System.Collections.Generic;
using Reus.Model;

namespace Reus.Controller.Unlock.UnlockConditions.UnlockTriggers
{
  public class PatchEventTrigger : EventTrigger<TriggeredEventArgs>
  {
    protected IEnumerable<Patch> Selection { get; set; }

    public PatchEventTrigger(string eventName, IEnumerable<Patch> selection)
      : base(eventName)
    {
      Selection = selection;
    }

    public override void RegisterEventHandler()
    {
      foreach (var patch in Selection)
      {
        patch.Triggered += ProcessEvents;
      }
    }

    public override void DeregisterEventHandler()
    {
      // Walks the same Selection as registration, so each handler added there is removed again.
      foreach (var patch in Selection)
      {
        patch.Triggered -= ProcessEvents;
      }
    }

    protected override void ProcessEvents(object o, TriggeredEventArgs eventType)
    {
      if (eventType.Name == EventName)
        ActOnEvent(o, eventType);
    }
  }
}
