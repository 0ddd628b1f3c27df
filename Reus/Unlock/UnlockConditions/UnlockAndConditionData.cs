/*
 * Holds the children of an AND condition and ties their fulfilment to the parent. Adding a child
 * subscribes to its Fullfilled event. Serialization writes the children's tokens as an ordered
 * Conditions list, and deserialization hands those tokens back to the already-added children by
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Reus.IO;

namespace Reus.Unlock.UnlockConditions
{
  public class UnlockAndConditionData
  {
    /// <summary>
    /// The order of this list must match the order of the Conditions tokens at load time.
    /// </summary>
    public List<InGameUnlockCondition> UnlockConditions { get; set; }
    private InGameUnlockCondition parent;

    public UnlockAndConditionData(InGameUnlockCondition parent)
    {
      UnlockConditions = new List<InGameUnlockCondition>();

      this.parent = parent;
    }

    public Token SerializeConditions(TokenDictionary dictionary)
    {
      var list = new TokenList();

      foreach (var unlockCondition in UnlockConditions)
      {
        list.Add(unlockCondition.Serialize());
      }

      dictionary.Add("Conditions", list);

      return dictionary;
    }

    public void AddUnlockCondition(InGameUnlockCondition condition)
    {
      UnlockConditions.Add(condition);
      condition.Fullfilled += ActOnConditionFullfilled;
    }

    public void DeserializeConditions(TokenDictionary dict)
    {
      var list = (TokenList)dict["Conditions"];
      // A count mismatch throws. For example, two saved tokens against three added children raises
      // an ArgumentException.
      if (list.Count != UnlockConditions.Count)
        throw new ArgumentException(
          String.Format("For and condition, passed condition tokens are unequal to number of specified conditions. Given: {0} vs Needed: {1}", list.Count, UnlockConditions.Count));

      for (var i = 0; i < list.Count; i++)
      {
        // Each child is given its own entry, list[i].
        UnlockConditions[i].Deserialize((TokenDictionary)list[i]);
        // Child i is left subscribed exactly once.
        UnlockConditions[i].Fullfilled -= ActOnConditionFullfilled;
        UnlockConditions[i].Fullfilled += ActOnConditionFullfilled;
      }
    }

    public void ActOnConditionFullfilled(InGameUnlockCondition condition)
    {
      // Fires the parent only when every child reports IsFullfilled true. Otherwise the
      // reporting child is unsubscribed.
      if (UnlockConditions.TrueForAll(unlockCondition => unlockCondition.IsFullfilled))
      {
        parent.FireConditionFullfilledEvent();
      }
      else
      {
        condition.Fullfilled -= ActOnConditionFullfilled;
      }
    }
  }
}
