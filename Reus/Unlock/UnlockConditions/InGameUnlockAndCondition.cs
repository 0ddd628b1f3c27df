/*
 * Combines several in-game conditions into one that is fulfilled only when all of them are.
 * Children are added with the chainable Add. Their tokens go into this condition's serialized
 * dictionary as a Conditions list. They are initialized and uninitialized together, and the shared
 * UnlockAndConditionData fires this condition once every child reports fulfilled.
 */
using Reus.Controller;
using Reus.IO;
using Reus.Model;

namespace Reus.Unlock.UnlockConditions
{
  public class InGameUnlockAndCondition : InGameUnlockCondition
  {
    protected UnlockAndConditionData UnlockAndConditionData;
   
    public InGameUnlockAndCondition(Planet planet)
    {
      UnlockAndConditionData = new UnlockAndConditionData(this); 
    }

    public override void Deserialize(Token input)
    {
      base.Deserialize(input);

      // Children must already be added, in the order they were serialized, before this runs.
      UnlockAndConditionData.DeserializeConditions((TokenDictionary)input);
    }

    public InGameUnlockAndCondition Add(InGameUnlockCondition condition)
    {
      UnlockAndConditionData.AddUnlockCondition(condition);
      return this;
    }

    public override void Initialize(PlanetController planet)
    {
      foreach (var cond in UnlockAndConditionData.UnlockConditions)
      {
        cond.Initialize(planet);  
      }
    }

    public override Token Serialize()
    {
      var dict = (TokenDictionary)base.Serialize();

      return UnlockAndConditionData.SerializeConditions(dict);
    }

    public override void Uninitialize()
    {
      foreach (var cond in UnlockAndConditionData.UnlockConditions)
      {
        cond.Uninitialize();  
      }

      base.Uninitialize();
    }
  }
}
