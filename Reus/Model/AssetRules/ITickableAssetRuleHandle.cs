/*
 * A rule handle that is ticked with the time since spawn.
 */
using System;

namespace Reus.Model.AssetRules
{
    public interface ITickableAssetRuleHandle : IAssetRuleHandle
    {
        bool Tick(TimeSpan timeSinceSpawn);
    }
}
