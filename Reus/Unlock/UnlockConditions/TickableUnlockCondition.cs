/*
 * In-game condition that does its checking in Tick, which callers must invoke repeatedly.
 */
namespace Reus.Unlock.UnlockConditions
{
  public abstract class TickableUnlockCondition : InGameUnlockCondition
  {
    public abstract void Tick();
  }
}
