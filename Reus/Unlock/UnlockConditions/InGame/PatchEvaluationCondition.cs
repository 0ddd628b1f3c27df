/*
 * On each tick, scans the planet's surface patches, optionally narrowed by an index-aware
 * predicate. It fires the condition for every patch the evaluation accepts, so one tick can fire
 * several times.
 */
using System;
using System.Linq;
using Reus.Model;

namespace Reus.Unlock.UnlockConditions.InGame
{
  internal class PatchEvaluationCondition : TickableUnlockCondition
  {
    private Func<Patch, int, bool> predicate;
    private Func<Patch, bool> evaluation;

    public PatchEvaluationCondition(Func<Patch, int, bool> predicate, Func<Patch, bool> evaluation)
    {
      this.predicate = predicate;
      this.evaluation = evaluation;
    }


    public override void Tick()
    {
      Patch[] patches;

      if (predicate == null)
        patches = planet.Surface.ToArray();
      else
        patches = planet.Surface.Where(predicate).ToArray();

      foreach (var patch in patches)
      {
        if (evaluation(patch))
          FireConditionFullfilledEvent();
      }
    }
  }
}
