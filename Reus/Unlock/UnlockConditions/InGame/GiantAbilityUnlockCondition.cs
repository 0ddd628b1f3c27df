/*
 * Counts casts of one giant ability and fulfils the condition when the count reaches
 * MaxCastAmount. Initialize builds a pump trigger for the giant of Type and the given ability, and
 * each fired action increments CastAmount. Serialize and Deserialize carry the ability name and
 * running count, so progress survives a save.
 */
using System;
using System.Linq;
using Reus.Actions;
using Reus.Controller;
using Reus.Controller.Unlock.UnlockConditions.UnlockTriggers;
using Reus.IO;
using Reus.Model;
using Reus.Model.Giants;
using Reus.Settings.Model;

namespace Reus.Unlock.UnlockConditions.InGame
{
  internal class GiantAbilityUnlockCondition : InGameUnlockCondition
  {
    private GiantAbilityUnlockTrigger trigger;

    public Ability AbilityName { get; set; }
    public int CastAmount { get; set; }
    public int MaxCastAmount { get; set; }
    public GiantType Type { get; set; }


    protected virtual void TriggerOnFire(object o, DoAbilityAction actionType)
    {
      // The pre-increment compares the new count, and the equality fires on the exact cast that
      // reaches the limit. With MaxCastAmount 3, the third cast fires and a fourth does not.
      if (++CastAmount == MaxCastAmount)
        FireConditionFullfilledEvent();
    }

    public override Token Serialize()
    {
      var dict = base.Serialize();

      dict["AbilityName"] = new TokenValue(AbilityName.ToString());
      dict["CastAmount"] = new TokenValue(CastAmount);

      return dict;
    }

    public override void Deserialize(Token input)
    {
      base.Deserialize(input);

      Ability ability;

      Enum.TryParse(input.GetValue<string>("AbilityName"), out ability);
      AbilityName = ability;

      CastAmount = input.GetValue("CastAmount",0);
    }

    public override void Initialize(PlanetController controller)
    {
      base.Initialize(controller);

      // Single throws unless exactly one giant on the planet has the requested Type.
      trigger = new GiantAbilityUnlockTrigger(controller.ReceiveActionPump,
                                              controller.Planet.Giants.Single(giant => giant.Type == Type), AbilityName);
      trigger.Initialize();
      trigger.OnTriggerFired += TriggerOnFire;
    }


    public override void Uninitialize()
    {
      trigger.RemoveSink();
      trigger = null;

      base.Uninitialize();
    }
  }
}
